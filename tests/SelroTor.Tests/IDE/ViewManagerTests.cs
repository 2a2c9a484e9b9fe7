/*
 * Builds a temporary project with two top-level folders, two top-level views and one view nested
 * in a folder, loads it into a view manager wired like the running IDE, and checks tree building,
 * name validation, drag-and-drop moves, web start-page options and expand/collapse. Each test gets
 * a fresh project directory and manager from the constructor. Dispose unregisters the manager from
 * the shared default messenger and deletes the directory. Drops reach the manager only as messages
 * on that messenger, and Reload rebuilds the tree from the saved view file, so each change is
 * checked both in memory and on disk.
 */
using CommunityToolkit.Mvvm.Messaging;
using DryIoc;
using Scada.Admin.App.Code;
using Scada.Admin.Project;
using Scada.CustomDataExt.Models;
using ScadaAdminPresentation.Messages;
using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.Models.Enums;
using ScadaAdminPresentation.ViewModels.ManagerTree.Views;
using ScadaMapping;
using Scada.Web;
using SelroTor.ViewModels.ApplicationOptionNode;
using XvisualCommon.Interfaces;
using XvisualCommon.Language;
using Xunit;

namespace SelroTor.Tests.IDE
{
    /// <summary>
    /// The IDE's view manager (job 19) over a project of the Administrator stand-in, joined as App
    /// joins it: the program's container, its language dictionaries and AutoMapperService's mapper.
    /// </summary>
    public sealed class ViewManagerTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, so test instances do not share a project.
        /// </summary>
        private readonly string location = Path.Combine(Path.GetTempPath(), "SelroTorIde" + Guid.NewGuid().ToString("N"));
        private readonly ScadaProject project;
        private readonly ViewManagerViewModel manager;
        private readonly ViewMeta folder, hidden, view1, view2, view3;

        public ViewManagerTests()
        {
            Container container = IdeHost.Start();

            Assert.True(ScadaProject.Create("Plant", location, "", out project, out string errMsg), errMsg);
            // Top-level order is Folder 0, Hidden 1, One 2, Two 3, and Three has order 0 inside
            // Folder; Hidden is the only meta created with IsVisible false.
            folder = Meta("Folder", ViewMetaType.Folder, null, 0);
            hidden = Meta("Hidden", ViewMetaType.Folder, null, 1, false);
            view1 = Meta("One", ViewMetaType.View, null, 2);
            view2 = Meta("Two", ViewMetaType.View, null, 3);
            view3 = Meta("Three", ViewMetaType.View, folder.Id, 0);
            project.Views.Load();
            // Added in the reverse of their Order values, so the order the tests assert can only
            // come from Order and not from insertion order.
            foreach (var meta in new[] { view3, view2, view1, hidden, folder })
                project.Views.Add(meta);

            // Registers the mapping profiles of the assembly holding ViewNode; the manager's
            // mapper and the copy made in the settings-dialog test both rely on them.
            AutoMapperService.RegisterModules(typeof(ViewNode).Assembly);
            manager = new ViewManagerViewModel(new AppData { CurrentProject = project }, null, null, container.Resolve<ILanguageManager>(),
                AutoMapperService.GetMapper(), WeakReferenceMessenger.Default, container);
            manager.LoadNodes();
        }

        public void Dispose()
        {
            // The default messenger is static and shared, so without this a later test's drop
            // messages could also reach this instance's manager.
            WeakReferenceMessenger.Default.UnregisterAll(manager);
            Directory.Delete(location, true);
        }

        private static ViewMeta Meta(string name, ViewMetaType type, Guid? parentId, int order, bool visible = true) =>
            new() { Id = Guid.NewGuid(), Name = name, Type = type, ParentId = parentId, Order = order, IsVisible = visible };

        private ViewNode Root => Assert.Single(manager.RootNodes);

        /// <summary>
        /// Finds a node anywhere under the root by Id; Single fails if the Id is missing or appears
        /// twice.
        /// </summary>
        private ViewNode Node(ViewMeta meta) => Root.TraverseTree().Single(x => x.Id == meta.Id);

        private static string[] Names(ViewNode node) => node.Children.Select(x => x.Name).ToArray();

        /// <summary>Reloads the tree from the project's view file.</summary>
        private ViewNode Reload()
        {
            // A passing assertion on the result shows that the change was written to the file, not
            // only made in memory.
            manager.LoadNodes();
            return Root;
        }

        [Fact]
        public void TreeIsBuiltUnderOneRootInTheSavedOrder()
        {
            // The root is not a saved meta: it has the Root type and a null Id.
            Assert.Equal((ViewMetaType.Root, (Guid?)null), (Root.Type, Root.Id));
            // Sorted by Order; Hidden is listed although its meta is not visible, and Three is not
            // at this level.
            Assert.Equal(["Folder", "Hidden", "One", "Two"], Names(Root));
            Assert.Equal(["Three"], Names(Node(folder)));
            // ViewList holds views only, in depth-first tree order, so Folder's Three comes before
            // the top-level One and Two.
            Assert.Equal(["Three", "One", "Two"], manager.ViewList.Select(x => x.Name));
        }

        [Theory]
        [InlineData("NewFolder", ViewMetaType.Folder, true)]
        [InlineData(" ", ViewMetaType.Folder, false)]
        [InlineData("Folder", ViewMetaType.Folder, false)]
        [InlineData("One", ViewMetaType.Folder, true)]
        [InlineData("Folder", ViewMetaType.View, true)]
        [InlineData("", ViewMetaType.View, false)]
        [InlineData("Two", ViewMetaType.View, false)]
        [InlineData("Three", ViewMetaType.View, true)]
        public void NewNodeNeedsANameNoSiblingOfItsTypeHas(string name, ViewMetaType type, bool valid)
        {
            // Expected results: a blank or whitespace name fails, and so does a name that a
            // root-level node of the same type already has ('Folder' as a folder, 'Two' as a
            // view). A name held by the other type passes ('One' as a folder, 'Folder' as a view),
            // and 'Three' passes as a view because that view sits inside Folder.
            var dialog = new ViewConfigViewModel(new ViewNode { Name = name, Type = type }, true, manager.ValidCanExecute);

            Assert.Equal(valid, dialog.CanSave);
            Assert.Equal(valid, dialog.ErrorInfo == "");
        }

        [Fact]
        public void SettingsDialogRechecksEachEditAndKeepsTheNodesOwnName()
        {
            // Edits go to a mapped copy that keeps view1's Id, so the tree node stays untouched
            // and the copy's own name 'One' is not counted as a clash.
            ViewNode copy = AutoMapperService.GetMapper().Map<ViewNode>(Node(view1));
            var dialog = new ViewConfigViewModel(copy, false, manager.ValidCanExecute);
            Assert.True(dialog.CanSave);

            // The dialog rechecks on the property change itself, without a save attempt.
            copy.Name = "Two";
            Assert.False(dialog.CanSave);
            Assert.Equal(manager.Lang["ViewNameCannotRepeat"], dialog.ErrorInfo);

            copy.Name = "Renamed";
            bool closed = false;
            dialog.CloseEvent += (_, _) => closed = true;
            dialog.SaveCommand.Execute(null);
            Assert.True(dialog.Result && closed);
        }

        [Theory]
        [InlineData(DragDropPosition.Above, new[] { "Folder", "Two", "Hidden", "One" })]
        [InlineData(DragDropPosition.Below, new[] { "Folder", "Hidden", "Two", "One" })]
        public void DropBesideASiblingReordersAndSavesTheOrder(DragDropPosition position, string[] expected)
        {
            // Hidden sits at index 1 at the root: Above puts Two at that index, Below puts it
            // right after Hidden, and in both cases One moves down.
            WeakReferenceMessenger.Default.Send(new ViewNodeDropMessage(Node(view2), Node(hidden), position));

            Assert.Equal(expected, Names(Root));
            // The same order after a reload shows that the new Order values were saved.
            Assert.Equal(expected, Names(Reload()));
        }

        [Fact]
        public void DropIntoAFolderMovesTheViewThereAndShowsTheFolder()
        {
            WeakReferenceMessenger.Default.Send(new ViewNodeDropMessage(Node(view1), Node(hidden), DragDropPosition.Child));

            ViewNode root = Reload();
            Assert.Equal(["Folder", "Hidden", "Two"], Names(root));
            ViewNode folderNode = root.Children.Single(x => x.Name == "Hidden");
            Assert.Equal(["One"], Names(folderNode));
            // Dropping a view into a hidden folder makes that folder visible.
            Assert.True(folderNode.IsVisible);
            // Reading the view file directly confirms that the new parent was saved.
            Assert.Equal(hidden.Id, project.Views.Load().Single(x => x.Id == view1.Id).ParentId);
        }

        [Fact]
        public void ViewDroppedOutOfAFolderBecomesTopLevel()
        {
            // Dropping Three above the top-level One takes it out of Folder and puts it in One's
            // place at the root.
            WeakReferenceMessenger.Default.Send(new ViewNodeDropMessage(Node(view3), Node(view1), DragDropPosition.Above));

            Assert.Equal(["Folder", "Hidden", "Three", "One", "Two"], Names(Reload()));
            Assert.Empty(Node(folder).Children);
            // A null ParentId marks a top-level view in the saved file.
            Assert.Null(project.Views.Load().Single(x => x.Id == view3.Id).ParentId);
        }

        [Fact]
        public void WebOptionsAreSavedForTheWebInstanceAndReadBack()
        {
            var appData = new AppData { CurrentProject = project };
            var options = new WebConfigViewModel(appData, manager);
            Assert.False(options.IsModified);

            options.IsLogin = false;
            options.DefaultView = Node(view2);
            Assert.True(options.IsModified);
            options.SaveCommand.Execute(null);

            var web = new WebConfig();
            // The options are written to the Default instance's XvisualWeb config file under the
            // project directory.
            Assert.True(web.LoadConfigFileByJson(Path.Combine(project.ProjectDir, "Instances", "Default", "XvisualWeb", "config")));
            // The start page is stored as the view's Id string, not its name.
            Assert.Equal(view2.Id.ToString(), web._WebSetting.DefaultView);
            var reopened = new WebConfigViewModel(appData, manager);
            // A second model over the same project reads both values back and starts unmodified.
            Assert.Equal((false, "Two", false), (reopened.IsLogin, reopened.DefaultView?.Name, reopened.IsModified));
        }

        [Fact]
        public void FolderIsNotRemovedWhileTheWebStartPageIsAViewInside()
        {
            // Three, set as the start page here, lives inside Folder, which is the node selected
            // for removal below.
            var options = new WebConfigViewModel(new AppData { CurrentProject = project }, manager) { IsLogin = false, DefaultView = Node(view3) };
            options.SaveCommand.Execute(null);
            manager.SelectedNode = Node(folder);

            // The refusal's message box needs the desktop runtime, which this run lacks: the run stops in it.
            Exception refused = Record.Exception(() => manager.RemoveCommand.Execute(null));
            // The exception must come from ShowInfo, which shows that the remove command reached
            // its refusal message rather than failing elsewhere.
            Assert.Equal(nameof(DialogHelper.ShowInfo), refused?.TargetSite?.Name);
            // The reloaded file still has Three inside Folder, so nothing was removed before the
            // message.
            Assert.Equal(["Three"], Names(Reload().Children.Single(x => x.Name == "Folder")));
        }

        [Fact]
        public void ExpandAndCollapseActOnTheSelectedSubtree()
        {
            manager.SelectedNode = Root;
            manager.ExpandAllCommand.Execute(null);
            Assert.All(Root.TraverseTree(), x => Assert.True(x.IsExpand));

            manager.SelectedNode = Node(folder);
            manager.CollapseAllCommand.Execute(null);
            // Depth-first order is Root, Folder, Three, Hidden, One, Two; collapsing from Folder
            // clears Folder and Three and leaves the other nodes expanded.
            Assert.Equal([true, false, false, true, true, true], Root.TraverseTree().Select(x => x.IsExpand));
        }
    }
}
