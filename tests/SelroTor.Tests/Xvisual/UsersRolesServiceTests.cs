/*
 * Tests the role and user services over a StaticDataContext seeded in a fresh temporary folder.
 * Submitting added, deleted and changed rows must survive a reload from that folder. A page must
 * compare equal to stored data until a row differs, and a role or view counts as in use when a
 * user or role refers to it.
 */
using DataBaseStorage;
using Scada.Data.Entities;
using XvisualCommon.Services;
using Xunit;

namespace SelroTor.Tests.Xvisual
{
    public class UsersRolesServiceTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance keeps tests from sharing stored data, and Dispose
        /// deletes it.
        /// </summary>
        private readonly string configDir = Path.Combine(Path.GetTempPath(), "SelroTorXvisual" + Guid.NewGuid().ToString("N"));
        private readonly StaticDataContext db = new();
        private readonly Guid viewId = Guid.NewGuid();

        public UsersRolesServiceTests()
        {
            // The context is pointed at the new folder before seeding, and the later Save calls
            // write roles and users there for Reloaded to read.
            db.ReloadDB(configDir);
            db.Role.AddItem(new Role { ID = 1, Name = "Administrator", Enabled = true });
            db.Role.AddItem(new Role { ID = 2, Name = "Guest", Enabled = true });
            // The default page is "/" followed by viewId, which AViewThatARoleOpensFirstIsInUse
            // depends on.
            db.Role.AddItem(new Role { ID = 100, Name = "Operators", Enabled = true, DefaultPage = "/" + viewId });
            db.User.AddItem(new User { ID = 1, Name = "admin", DisplayName = "Admin", Password = "a", Enabled = true, Roles = { 1 } });
            db.User.AddItem(new User { ID = 100, Name = "op", DisplayName = "Operator", Password = "o", Enabled = true, Roles = { 100 } });
            db.Save(db.Role);
            db.Save(db.User);
        }

        public void Dispose() => Directory.Delete(configDir, true);

        /// <summary>
        /// This builds a second context from the same folder, so assertions see only what was saved
        /// and not the in-memory db.
        /// </summary>
        private StaticDataContext Reloaded()
        {
            var context = new StaticDataContext();
            context.ReloadDB(configDir);
            return context;
        }

        [Fact]
        public void RolesSubmittedAreThereAfterAReload()
        {
            var service = new RoleService(db);
            List<Role> roles = service.LoadAllAsync().Result;
            Assert.Equal([1, 2, 100], roles.Select(r => r.ID));

            roles[2].Descr = "Line 1";
            // Editing the loaded role leaves the stored one unchanged, so LoadAllAsync hands out
            // separate objects.
            Assert.Null(db.Role.GetItem(100).Descr);
            service.SubmitPageAsync([new Role { Name = "Engineers", Enabled = true }], [roles[1]], [roles[2]]);

            Assert.Equal([(1, "Administrator", null), (100, "Operators", "Line 1"), (101, "Engineers", null)],
                new RoleService(Reloaded()).LoadAllAsync().Result.Select(r => (r.ID, r.Name, r.Descr)));
        }

        [Fact]
        public void UsersSubmittedAreThereAfterAReloadAndASearchFindsThem()
        {
            var service = new UserService(db);
            List<User> users = service.LoadAllAsync().Result;
            users[0].Roles = [1, 100];
            // User op (ID 100) is deleted, and the new user eng is expected under ID 100 after the
            // reload.
            service.SubmitPageAsync([new User { Name = "eng", DisplayName = "Engineer", Password = "e", Roles = { 2 } }], [users[1]], [users[0]]);

            var reloaded = new UserService(Reloaded());
            Assert.Equal([(1, "admin", "1,100"), (100, "eng", "2")],
                reloaded.LoadAllAsync().Result.Select(u => (u.ID, u.Name, string.Join(",", u.Roles))));
            // The filter matches DisplayName ignoring case, so "Engineer" contains "ENG" and
            // "Admin" does not.
            Assert.Equal(["eng"], reloaded.Query(0, 10, u => u.DisplayName.Contains("ENG", StringComparison.OrdinalIgnoreCase)).Select(u => u.Name));
        }

        [Fact]
        public void APageIsUnchangedUntilOneOfItsRowsDiffersFromTheStoredOne()
        {
            var roles = new RoleService(db);
            // With three stored roles, the page starting at 2 with size 2 holds only ID 100.
            List<Role> secondPage = roles.Query(2, 2);
            Assert.Equal([100], secondPage.Select(r => r.ID));
            Assert.True(roles.Compare(secondPage));
            secondPage[0].DefaultPage = "/";
            Assert.False(roles.Compare(secondPage));

            var users = new UserService(db);
            List<User> firstPage = users.Query(0, 10, null);
            // The comparison is against the previous Query result, so the extra row added below
            // makes it unequal.
            Assert.True(users.CompareWithLastQuery(firstPage));
            firstPage.Add(new User { Name = "new" });
            Assert.False(users.CompareWithLastQuery(firstPage));
        }

        [Theory]
        [InlineData(100, true)]
        [InlineData(2, false)]
        public void ARoleHeldByAUserIsInUse(int roleId, bool inUse)
        {
            // Role 100 is held by user op, while no seeded user holds role 2.
            Assert.Equal(inUse, new UserService(db).VerifyRoleCitedbyId(roleId));
        }

        [Fact]
        public void AViewThatARoleOpensFirstIsInUse()
        {
            var service = new RoleService(db);
            // The bare id is found even though the stored DefaultPage carries a leading "/".
            Assert.True(service.VerifyViewNodeCitedbyId(viewId.ToString()));
            Assert.False(service.VerifyViewNodeCitedbyId(Guid.NewGuid().ToString()));
        }
    }
}
