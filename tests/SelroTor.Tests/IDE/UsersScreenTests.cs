/*
 * These tests drive UserControlGridViewModel over a temporary configuration folder seeded with
 * four roles and twelve users. The screen is built without its constructor, given its services,
 * and then runs InitRolesAll, InitUserData and InitPagesParameter. Private handlers are called by
 * reflection, as the grid would call them. Saves go to the User table file, and Reload reads the
 * folder fresh. One test instead points the shared data at a project made from the shipped
 * template and opens the roles screen over the same data.
 */
using DataBaseStorage;
using Scada.Admin.Project;
using Scada.Data.Entities;
using SelroTor.Models;
using SelroTor.ViewModels.SystemConfig;
using Xunit;
using static SelroTor.Tests.IDE.UsersRolesScreens;

namespace SelroTor.Tests.IDE
{
    /// <summary>The users screen (job 21) over the configuration tables, through UserService and RoleService.</summary>
    public sealed class UsersScreenTests : IDisposable
    {
        /// <summary>
        /// A new configuration folder for each test instance, removed in Dispose.
        /// </summary>
        private readonly UsersRolesScreens host = new();

        public UsersScreenTests()
        {
            // Retired is disabled. Users 3 to 12 are op03 to op12, named "Operator 03" to
            // "Operator 12", and all hold role 3.
            host.Seed(
                [Role(1, "Administrator"), Role(2, "Guest"), Role(3, "Operator"), Role(4, "Retired", false)],
                new[] { User(1, "admin", "Admin", 1), User(2, "guest", "Visitor", 2) }
                    .Concat(Enumerable.Range(3, 10).Select(id => User(id, $"op{id:00}", $"Operator {id:00}", 3))));
        }

        public void Dispose() => host.Dispose();

        private static Role Role(int id, string name, bool enabled = true) => new() { ID = id, Name = name, Enabled = enabled };

        /// <summary>
        /// Each password is "pw" followed by the ID, and each user is enabled.
        /// </summary>
        private static User User(int id, string login, string name, params int[] roles) =>
            new() { ID = id, Name = login, DisplayName = name, Password = "pw" + id, Enabled = true, Roles = [.. roles] };

        // Init without its WPF command step
        private UserControlGridViewModel Open(int pageSize) => Open<UserControlGridViewModel>(vm =>
        {
            // The user service is set by reflection, not through a plain assignment.
            Set(vm, "UserService", host.Users);
            vm.RoleService = host.Roles;
            Set(vm, "_DockManager", host.Docks);
            vm.LanguageManager = host.Texts;
            vm.PageSize = pageSize;
        }, "InitRolesAll", "InitUserData", "InitPagesParameter");

        [Fact]
        public void Job21_Users_LoadAddEditRemoveSubmit_AReloadShowsThem()
        {
            var vm = Open(20);
            // Twelve users fit on one page of 20.
            Assert.Equal(12, vm.UserModels.Count);
            // Only Administrator and Operator can be chosen; Guest and the disabled Retired role
            // are not offered.
            Assert.Equal(["Administrator", "Operator"], vm.AllRoleName);
            Assert.Equal("Administrator", Assert.Single(vm.UserModels[0].RolesStrItems));
            // With nothing changed, SubmitUserData returns true.
            Assert.True(vm.SubmitUserData(false)); // nothing to save

            Call(vm, "AddLineBtnExecute");
            var added = vm.UserModels[^1];
            // A new row gets ID 100 and is marked AddNew.
            Assert.Equal((100, EditType.AddNew), (added.ID, added.EditedType));
            (added.DisplayNameModel, added.NameModel, added.PasswordModel) = ("New", "new", "secret");
            added.RolesStrItems.Add("Operator");
            // A second new row, given no role.
            Call(vm, "AddLineBtnExecute");
            (vm.UserModels[^1].DisplayNameModel, vm.UserModels[^1].NameModel, vm.UserModels[^1].PasswordModel) = ("Nobody", "nobody", "x");
            // UserModels[2] is op03 with ID 3, and UserModels[3] below is op04 with ID 4.
            var edited = vm.UserModels[2];
            edited.DisplayNameModel = "Shift lead";
            edited.RolesStrItems.Add("Administrator");
            edited.EditedType = EditType.Edited; // as the grid's cell edit ending marks it
            var removed = vm.UserModels[3];
            removed.EditedType = EditType.Remove; // as the confirmed delete leaves it
            // The delete handler is bypassed, so the row is queued for removal here by hand.
            Get<List<UserModel>>(vm, "RemoveUserModels").Add(removed);

            // After a real save, SubmitUserData returns false.
            Assert.False(vm.SubmitUserData(false));

            var users = host.Reload().User;
            Assert.Null(users.GetItem(4));
            Assert.Equal("Shift lead", users.GetItem(3).DisplayName);
            // The added role comes after the role the user already had.
            Assert.Equal([3, 1], users.GetItem(3).Roles);
            var stored = users.Single(u => u.Name == "new");
            Assert.True(stored.ID >= 100);
            Assert.Equal(("New", "secret"), (stored.DisplayName, stored.Password));
            Assert.Equal([3], stored.Roles);
            // The user given no role is stored with Guest, role 2.
            Assert.Equal([2], users.Single(u => u.Name == "nobody").Roles); // Guest when no role is picked
            var row = vm.UserModels.Single(u => u.NameModel == "new");
            // The saved row takes its stored ID, its name stays editable, and it is no longer
            // marked as changed.
            Assert.Equal((stored.ID, true, EditType.NoChange), (row.ID, row.IsNameEditable, row.EditedType));
            Assert.DoesNotContain(vm.UserModels, u => u.NameModel == "op04");
            Assert.False(vm.HasUpdate);
        }

        [Fact]
        public void Submit_ASaveThatFails_ReachesTheCallerAndTheEditStaysPending()
        {
            var vm = Open(20);
            (vm.UserModels[2].DisplayNameModel, vm.UserModels[2].EditedType) = ("Shift lead", EditType.Edited);
            string table = Path.Combine(host.Dir, "User.xml");
            File.Delete(table);
            // Writing User.xml now fails, because a folder stands in its place.
            Directory.CreateDirectory(table); // the table file can't be written

            // The failure escapes to the caller, and the row stays marked Edited.
            Assert.Throws<UnauthorizedAccessException>(() => vm.SubmitUserData(false));
            Assert.Equal(EditType.Edited, vm.UserModels[2].EditedType);
        }

        [Fact]
        public void NewProject_FromTheShippedTemplate_GivesARolelessUserGuestAndLocksTheBuiltInRoles()
        {
            // The template that the new-project dialog selects, created as NewProjectCommand does and read as OpenProjectCommand does
            string template = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Templates"), "*" + ScadaProject.FileExtension, SearchOption.AllDirectories)[0];
            Assert.True(ScadaProject.Create("Plant", host.Dir, template, out ScadaProject project, out string errMsg), errMsg);
            string configDir = Path.Combine(project.ProjectDir, "Instances", "Default", "XvisualServer", "Config");
            // The services were built over host.Data, so reloading it from the new project's
            // config folder switches both screens to the template's tables.
            host.Data.ReloadDB(configDir);

            var vm = Open(20);
            // Both users in the template have IsDefult false.
            Assert.Equal([false, false], vm.UserModels.Select(u => u.IsDefult));
            Call(vm, "AddLineBtnExecute");
            (vm.UserModels[^1].DisplayNameModel, vm.UserModels[^1].NameModel, vm.UserModels[^1].PasswordModel) = ("Operator", "op", "pw");
            Assert.False(vm.SubmitUserData(false));

            var data = new StaticDataContext();
            data.ReloadDB(configDir);
            // A user saved without a role gets the template's Guest role, found by name.
            Assert.Equal([data.Role.Single(r => r.Name == "Guest").ID], data.User.Single(u => u.Name == "op").Roles);
            var roles = Open<RolesManagerViewModel>(r =>
            {
                (r.RoleService, r.UserService, r.LanguageManager, r.ViewNodes, r.PageSize) = (host.Roles, host.Users, host.Texts, new(), 10);
                Set(r, "_DockManager", host.Docks);
            }, "InitRolesAll", "InitPagesParameter");
            // The template's roles 1 and 2 show IsDefult false.
            Assert.Equal([(1, false), (2, false)], roles.RoleModels.Select(r => (r.ID, r.IsDefult)));
        }

        [Theory]
        [InlineData("ADM", new[] { "admin" })]                 // login, ignoring case
        [InlineData("operator 1", new[] { "op10", "op11", "op12" })] // display name
        [InlineData("2", new[] { "guest", "op12" })]           // ID text; Guest is no selectable role
        [InlineData("3", new[] { "op03", "op04", "op05", "op06", "op07", "op08", "op09", "op10", "op11", "op12" })] // ID 3 and role 3
        [InlineData("nobody", new string[0])]
        public void Search_MatchesAndPagesItsResult(string text, string[] logins)
        {
            // A page size of 5 splits the twelve users into pages of 5, 5 and 2.
            var vm = Open(5);
            Assert.Equal((5, 3), (vm.UserModels.Count, vm.TotalPages));

            vm.SearchText = text;
            Call(vm, "SearchExecute");
            var found = vm.UserModels.Select(u => u.NameModel).ToList();
            // Collects the matches from every remaining page.
            for (int page = 2; page <= vm.TotalPages; page++)
            {
                vm.CurrentPage = page;
                Call(vm, "PageChangedExecute");
                found.AddRange(vm.UserModels.Select(u => u.NameModel));
            }

            Assert.Equal(logins, found);
            // Total pages is the match count divided by 5, rounded up, and at least 1; ten matches
            // give 2 pages.
            Assert.Equal((logins.Length, Math.Max(1, (logins.Length + 4) / 5)), (vm.TotalItems, vm.TotalPages));

            vm.SearchText = "";
            // Clearing the search brings back all twelve users from the first page.
            Call(vm, "SearchExecute");
            Assert.Equal((12, 3, "admin"), (vm.TotalItems, vm.TotalPages, vm.UserModels[0].NameModel));
        }

        [Fact]
        public void SelectAll_ShowsCheckedThoughTheBuiltInUsersStayUnselected()
        {
            var vm = Open(5);
            vm.AreAllItemsSelected = true;
            Call(vm, "SelectItemAllCheck");
            Call(vm, "RefreshAllSelectedState"); // as a row's IsSelect change runs it
            // admin and guest stay unchecked, and the header stays checked.
            Assert.Equal([false, false, true, true, true], vm.UserModels.Select(u => u.IsSelect));
            Assert.Equal((true, true), (vm.AreAllItemsSelected, vm.AnyItemsSelected));
        }

        [Fact]
        public void Validation_CorrectingOneOfTwoDuplicatesClearsBothRows()
        {
            var vm = Open(20);
            Call(vm, "AddLineBtnExecute");
            Call(vm, "AddLineBtnExecute");
            var (first, second) = (vm.UserModels[^2], vm.UserModels[^1]);
            (first.DisplayNameModel, first.NameModel, first.PasswordModel) = ("Twin", "twin", "pw");
            (second.DisplayNameModel, second.NameModel, second.PasswordModel) = ("Twin", "twin", "pw");
            // Validates every field of both rows so each one is flagged as a duplicate.
            foreach (var row in new[] { first, second })
                foreach (var property in new[] { nameof(UserModel.DisplayNameModel), nameof(UserModel.NameModel), nameof(UserModel.PasswordModel) })
                    Call(vm, "ValidCurrentPage", row, property);
            Assert.True(first.HasErrors);

            (second.DisplayNameModel, second.NameModel) = ("Other", "other");
            // Only the changed row is validated again, yet the other row's error also clears.
            Call(vm, "ValidCurrentPage", second, nameof(UserModel.DisplayNameModel));
            Call(vm, "ValidCurrentPage", second, nameof(UserModel.NameModel));

            Assert.Equal((false, false, false), (first.HasErrors, second.HasErrors, vm.HasErrors));
        }

        [Theory]
        [InlineData("Newcomer", " ADMIN ", "pw", true)]   // login taken, trimmed and ignoring case
        [InlineData("admin", "new", "pw", true)]          // display name taken
        [InlineData("Newcomer", "new", " ", true)]        // blank password
        [InlineData("Newcomer", "new", "pw", false)]
        public void Validation_BlocksUploadUntilTheRowIsComplete(string name, string login, string password, bool hasErrors)
        {
            var vm = Open(20);
            Call(vm, "AddLineBtnExecute");
            var row = vm.UserModels[^1];
            (row.DisplayNameModel, row.NameModel, row.PasswordModel) = (name, login, password);

            foreach (var property in new[] { nameof(UserModel.DisplayNameModel), nameof(UserModel.NameModel), nameof(UserModel.PasswordModel) })
                Call(vm, "ValidCurrentPage", row, property);

            Assert.Equal(hasErrors, vm.HasErrors);
            Assert.Equal(hasErrors, row.HasErrors);
            // The upload command is enabled only when no row has errors.
            Assert.Equal(!hasErrors, vm.UploadBtnCommand.CanExecute(null));
        }
    }
}
