/*
 * These tests drive RolesManagerViewModel over a temporary configuration folder. The roles and
 * users are seeded through UsersRolesScreens. The screen is built without its constructor, given
 * RoleService, UserService, the dock manager, texts and two view nodes, and then runs InitRolesAll
 * and InitPagesParameter. Private handlers are called by reflection the way the grid's events
 * would call them. Saves go to the table files, and Reload reads them back fresh, so checks see
 * what was stored rather than the view model's copy.
 */
using CommunityToolkit.Mvvm.Messaging;
using Scada.Data.Entities;
using ScadaAdminPresentation.Models;
using SelroTor.Messages;
using SelroTor.Models;
using SelroTor.ViewModels.SystemConfig;
using Xunit;
using static SelroTor.Tests.IDE.UsersRolesScreens;

namespace SelroTor.Tests.IDE
{
    /// <summary>The roles screen (job 22) over the configuration tables, through RoleService and UserService.</summary>
    public sealed class RolesScreenTests : IDisposable
    {
        /// <summary>
        /// A new configuration folder for each test instance, removed in Dispose.
        /// </summary>
        private readonly UsersRolesScreens host = new();
        private readonly ViewNode main = new() { Name = "Main" };
        private readonly ViewNode alarms = new() { Name = "Alarms" };
        /// <summary>
        /// A page path that names neither view node.
        /// </summary>
        private readonly string gone = "/" + Guid.NewGuid(); // a view since removed

        public RolesScreenTests()
        {
            // The stored default pages cover a known view, an empty page, an unknown view, a view
            // with a description, and a bare view Id with no leading slash.
            host.Seed(
                [Role(1, "Administrator", "/" + main.Id), Role(2, "Guest", ""), Role(3, "Operator", gone),
                 Role(4, "Unused", "/" + alarms.Id, "spare"), Role(5, "Viewer", alarms.Id.ToString())],
                [new User { ID = 1, Name = "admin", Roles = [1] }, new User { ID = 2, Name = "op", Roles = [3] }]);
        }

        public void Dispose() => host.Dispose();

        /// <summary>
        /// Every seeded role is enabled.
        /// </summary>
        private static Role Role(int id, string name, string defaultPage, string descr = null) =>
            new() { ID = id, Name = name, Enabled = true, DefaultPage = defaultPage, Descr = descr };

        // Init without its WPF command step
        private RolesManagerViewModel Open(int pageSize = 10) => Open<RolesManagerViewModel>(vm =>
        {
            vm.RoleService = host.Roles;
            vm.UserService = host.Users;
            Set(vm, "_DockManager", host.Docks);
            vm.LanguageManager = host.Texts;
            // The views that a default page can name, with Main first.
            vm.ViewNodes = new([main, alarms]);
            vm.PageSize = pageSize;
        }, "InitRolesAll", "InitPagesParameter");

        [Fact]
        public void Job22_Roles_LoadAddEditRemoveSubmit_AReloadShowsThemAndTheUsersScreenIsTold()
        {
            var vm = Open();
            // An unknown view shows as empty, and a bare Id still resolves to Alarms.
            Assert.Equal(["Main", "", "", "Alarms", "Alarms"], vm.RoleModels.Select(r => r.DefaultPageModel));
            // Roles 1 and 2 have IsDefult false, and the rest true.
            Assert.Equal([false, false, true, true, true], vm.RoleModels.Select(r => r.IsDefult));

            // A new row gets ID 100, is marked AddNew and opens the first view, Main.
            Call(vm, "AddLineBtnExecute");
            var added = vm.RoleModels[^1];
            Assert.Equal((100, EditType.AddNew, "Main"), (added.ID, added.EditedType, added.DefaultPageModel));
            (added.NameModel, added.DefaultPageModel, added.DescrModel) = ("Maintainer", "Alarms", "night shift");
            var edited = vm.RoleModels[2];
            edited.EnabledModel = false;
            edited.EditedType = EditType.Edited; // as the enabled box's change marks it
            var removed = vm.RoleModels[3];
            removed.EditedType = EditType.Remove; // as the confirmed delete leaves it
            // The delete handler is bypassed, so the row is queued for removal here by hand.
            Get<List<RoleModel>>(vm, "RemoveRoleModels").Add(removed);
            List<string> told = null;
            string editorTold = null;
            object usersScreen = new();
            // Stands in for the users screen and records the names of the removed roles it is told
            // about.
            WeakReferenceMessenger.Default.Register<MessageRole>(usersScreen, (_, m) => told = m.RemoveRoles.Select(r => r.Name).ToList());
            WeakReferenceMessenger.Default.Register<SelroTor.ViewModels.Messages.ConfigDataMessages.ConfigDatabaseUpdateMessage>(usersScreen, (_, m) => editorTold = m.TableName);

            try
            {
                // The save succeeds here, yet SubmitUserData returns false.
                Assert.False(vm.SubmitUserData(false));
            }
            finally
            {
                // Unregistering in finally keeps these handlers from seeing messages in later
                // tests.
                WeakReferenceMessenger.Default.UnregisterAll(usersScreen);
            }

            var roles = host.Reload().Role;
            Assert.Null(roles.GetItem(4));
            // Operator is disabled, and its unknown page is stored unchanged even though it shows
            // as empty.
            Assert.Equal((false, gone), (roles.GetItem(3).Enabled, roles.GetItem(3).DefaultPage));
            var stored = roles.Single(r => r.Name == "Maintainer");
            Assert.True(stored.ID >= 100);
            // The chosen view is stored as "/" followed by the view node's Id.
            Assert.Equal(("/" + alarms.Id, "night shift"), (stored.DefaultPage, stored.Descr));
            Assert.Equal(["Unused"], told);
            Assert.Equal("Role", editorTold); // the scheme editor pushes the roles again
            // After the save, the list drops Unused and shows Maintainer last.
            Assert.Equal(["Administrator", "Guest", "Operator", "Viewer", "Maintainer"], vm.RoleModels.Select(r => r.NameModel));
            // The row takes the ID under which it was stored.
            Assert.Equal(stored.ID, vm.RoleModels[^1].ID);
            Assert.False(vm.HasUpdate);

            // An edit alone refreshes the cached roles, and coming back to the page shows it.
            (vm.RoleModels[2].DefaultPageModel, vm.RoleModels[2].EditedType) = ("Alarms", EditType.Edited);
            Assert.False(vm.SubmitUserData(false));
            // Coming back to the page rebuilds the rows from the cached roles.
            Call(vm, "PageChangedExecute");
            Assert.Equal("Alarms", vm.RoleModels[2].DefaultPageModel);
        }

        [Fact]
        public void Submit_ASaveThatFails_ReachesTheCallerAndTheEditStaysPending()
        {
            var vm = Open();
            (vm.RoleModels[2].EnabledModel, vm.RoleModels[2].EditedType) = (false, EditType.Edited);
            string table = Path.Combine(host.Dir, "Role.xml");
            File.Delete(table);
            // Writing Role.xml now fails, because a folder stands in its place.
            Directory.CreateDirectory(table); // the table file can't be written

            // The failure escapes to the caller instead of being swallowed.
            Assert.Throws<UnauthorizedAccessException>(() => vm.SubmitUserData(false));
            // The row stays marked Edited, so a later submit still includes it.
            Assert.Equal(EditType.Edited, vm.RoleModels[2].EditedType);
        }

        [Fact]
        public void Validation_CorrectingOneOfTwoDuplicateNamesClearsBothRows()
        {
            var vm = Open();
            Call(vm, "AddLineBtnExecute");
            Call(vm, "AddLineBtnExecute");
            var (first, second) = (vm.RoleModels[^2], vm.RoleModels[^1]);
            (first.NameModel, second.NameModel) = ("Twin", "Twin");
            // Both rows are validated, so each one is flagged as a duplicate of the other.
            Call(vm, "ValidCurrentPage", first, nameof(RoleModel.NameModel));
            Call(vm, "ValidCurrentPage", second, nameof(RoleModel.NameModel));
            Assert.True(first.HasErrors);

            second.NameModel = "Other";
            // Only the changed row is validated again, yet the other row's error also clears.
            Call(vm, "ValidCurrentPage", second, nameof(RoleModel.NameModel));

            Assert.Equal((false, false, false), (first.HasErrors, second.HasErrors, vm.HasErrors));
        }

        [Fact]
        public void SelectAll_ShowsCheckedThoughTheBuiltInRolesStayUnselected()
        {
            var vm = Open();
            // Only rows 1 and 2 stay unchecked after Select all, and the header stays checked.
            vm.AreAllItemsSelected = true;
            Call(vm, "SelectItemAllCheck");
            Call(vm, "RefreshAllSelectedState"); // as a row's IsSelect change runs it
            Assert.Equal([false, false, true, true, true], vm.RoleModels.Select(r => r.IsSelect));
            Assert.Equal((true, true), (vm.AreAllItemsSelected, vm.AnyItemsSelected));
        }

        [Theory]
        [InlineData("3", new[] { "Operator" })]          // an ID alone
        [InlineData("Alarm", new[] { "Unused" })]        // the view that the role opens
        [InlineData("spare", new[] { "Unused" })]        // description
        [InlineData("e", new[] { "Guest", "Operator", "Unused", "Viewer" })] // name, over two pages
        [InlineData("op", new string[0])]                // names are matched with their case
        public void Search_FindsRolesByIdNameDescriptionOrDefaultView_AndPagesThem(string text, string[] names)
        {
            // A page size of 2 makes the four "e" matches span two pages.
            var vm = Open(2);

            vm.SearchText = text;
            Call(vm, "SearchExecute");
            var found = vm.RoleModels.Select(r => r.NameModel).ToList();
            // Collects the rows from the remaining pages, loading each page through the
            // page-change handler.
            for (vm.CurrentPage = 2; vm.CurrentPage <= vm.TotalPages; vm.CurrentPage++)
            {
                Call(vm, "PageChangedExecute");
                found.AddRange(vm.RoleModels.Select(r => r.NameModel));
            }

            Assert.Equal(names, found);
            // Total pages is the match count divided by 2, rounded up, and at least 1; four
            // matches give 2 pages and no match gives 1.
            Assert.Equal((names.Length, Math.Max(1, (names.Length + 1) / 2)), (vm.TotalItems, vm.TotalPages));
        }
    }
}
