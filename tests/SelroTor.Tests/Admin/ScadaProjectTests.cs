/*
 * Checks that a project made by ScadaProject.Create, holding a folder, a view, a role and a user,
 * comes back whole when it is opened again and when another project is created from it as a
 * template. It also checks that view entries survive Clear and follow Edit and Remove.
 * CreateWithContent builds the content and AssertContent reloads and checks it. Each test works in
 * its own temporary folder, which Dispose deletes with everything in it.
 */
using System.Text.Json;
using Scada.Admin.Project;
using Scada.CustomDataExt.Models;
using Scada.Data.Entities;
using Xunit;

namespace SelroTor.Tests.Admin
{
    public class ScadaProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the Guid suffix gives every test a folder
        /// of its own and no files are shared.
        /// </summary>
        private readonly string location = Path.Combine(Path.GetTempPath(), "SelroTorAdmin" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(location, true);

        private static ScadaProject CreateWithContent(string location, out ViewMeta folder, out ViewMeta view)
        {
            // The empty third argument creates the project without a template; the template test
            // passes a project file there instead.
            Assert.True(ScadaProject.Create("Plant", location, "", out ScadaProject project, out string errMsg), errMsg);
            folder = new ViewMeta { Id = Guid.NewGuid(), Name = "Folder", Type = ViewMetaType.Folder };
            view = new ViewMeta { Id = Guid.NewGuid(), ParentId = folder.Id, Name = "Main", Type = ViewMetaType.View };
            project.Views.Load();
            project.Views.Add(folder);
            project.Views.Add(view);
            // The role's DefaultPage points at the view as "/" plus its Guid, so the reload can
            // check that the link to the view is kept.
            project.ConfigDatabase.RoleTable.AddItem(new Role { ID = 100, Name = "Operators", Enabled = true, DefaultPage = "/" + view.Id });
            project.ConfigDatabase.UserTable.AddItem(new User { ID = 100, Name = "op", Roles = { 100 } });
            Assert.True(project.ConfigDatabase.Save(out errMsg), errMsg);
            return project;
        }

        private static void AssertContent(ScadaProject project, ViewMeta view)
        {
            Assert.True(project.ConfigDatabase.Load(out string errMsg), errMsg);
            Assert.Equal("/" + view.Id, project.ConfigDatabase.RoleTable.GetItem(100).DefaultPage);
            Assert.Equal([100], project.ConfigDatabase.UserTable.GetItem(100).Roles);

            // The folder entry is filtered out, and exactly one entry of type View must be left.
            ViewMeta loaded = Assert.Single(project.Views.Load(), x => x.Type == ViewMetaType.View);
            Assert.Equal((view.Id, view.ParentId, "Main"), (loaded.Id, loaded.ParentId, loaded.Name));
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(project.Views.ViewDir, loaded.FileName)));
            // The view's own file, found in ViewDir under its FileName, is JSON whose "id"
            // property holds the view's Guid.
            Assert.Equal(view.Id.ToString(), doc.RootElement.GetProperty("id").GetString());
        }

        [Fact]
        public void CreatedProjectOpensAgainWithItsViewsAndTables()
        {
            ScadaProject created = CreateWithContent(location, out _, out ViewMeta view);

            var opened = new ScadaProject();
            Assert.True(opened.Load(created.FileName, out string errMsg), errMsg);
            // Create puts the project into a subfolder named after the project: for location X,
            // ProjectDir is X/Plant.
            Assert.Equal(("Plant", Path.Combine(location, "Plant")), (opened.Name, opened.ProjectDir));
            AssertContent(opened, view);
        }

        [Fact]
        public void ProjectCreatedFromTemplateTakesItsContentAndName()
        {
            ScadaProject template = CreateWithContent(Path.Combine(location, "Templates"), out _, out ViewMeta view);

            Assert.True(ScadaProject.Create("Line2", location, template.FileName, out ScadaProject created, out string errMsg), errMsg);
            // The new project file takes the new name; the next assert checks that the template's
            // "Plant" file is not carried over.
            Assert.Equal(Path.Combine(location, "Line2", "Line2" + ScadaProject.FileExtension), created.FileName);
            Assert.False(File.Exists(Path.Combine(created.ProjectDir, "Plant" + ScadaProject.FileExtension)));
            AssertContent(created, view);
            // A second project with the same name in the same location must be refused.
            Assert.False(ScadaProject.Create("Line2", location, "", out _, out _));
        }

        [Fact]
        public void ViewEntriesOutliveClearAndFollowEditAndRemove()
        {
            ScadaProject project = CreateWithContent(location, out ViewMeta folder, out ViewMeta view);
            string viewFile = Path.Combine(project.Views.ViewDir, view.FileName);

            project.Views.Clear();
            // Edit must still find the view after Clear; it moves the view to the root (ParentId
            // null) with Order 1.
            project.Views.Edit(new ViewMeta { Id = view.Id, ParentId = null, Name = "Renamed", Type = ViewMetaType.View, Order = 1 });
            // The expected order is the folder first, then the renamed view.
            Assert.Equal(["Folder", "Renamed"], project.Views.Load().Select(x => x.Name));

            project.Views.Remove(view);
            Assert.False(File.Exists(viewFile));
            // Reading the config file directly, rather than through Views, shows that Remove also
            // dropped the entry from the saved list.
            Assert.Equal([folder.Id], ProjectViews.Read(project.Views.ConfigFile).Select(x => x.Id));
        }
    }
}
