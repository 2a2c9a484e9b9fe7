using DataBaseStorage;
using Scada.Data.Entities;
using Scada.Data.Tables;
using XvisualCommon.AutoRegister.Attributes;

namespace XvisualCommon.Services
{
    /// <summary>
    /// The users of the configuration tables, for the users and roles screens.
    /// </summary>
    [RegisterAsService(Lifetime.Singleton)]
    public class UserService : TableService<User>
    {
        public UserService(StaticDataContext dataContext) : base(dataContext) { }

        protected override BaseTable<User> Table => DataContext.User;

        /// <summary>The stored users of a page, of those that pass the filter (all when null); pages are numbered from 0.</summary>
        public List<User> Query(int pageIndex, int pageSize, Func<User, bool> filter) => QueryPage(pageIndex * pageSize, pageSize, filter);

        /// <summary>True when the rows are those of the last query, unchanged.</summary>
        public bool CompareWithLastQuery(List<User> rows) => SameAsLastQuery(rows);

        /// <summary>True when a user holds the role.</summary>
        public bool VerifyRoleCitedbyId(int roleId) => Table.Any(u => u.Roles.Contains(roleId));

        protected override User Copy(User u) => new()
        {
            ID = u.ID,
            Name = u.Name,
            DisplayName = u.DisplayName,
            Password = u.Password,
            Enabled = u.Enabled,
            Descr = u.Descr,
            Roles = new List<int>(u.Roles)
        };

        protected override void SetId(User row, int id) => row.ID = id;

        protected override bool SameValues(User a, User b) =>
            a.ID == b.ID && a.Name == b.Name && a.DisplayName == b.DisplayName && a.Password == b.Password &&
            a.Enabled == b.Enabled && a.Descr == b.Descr && a.Roles.SequenceEqual(b.Roles);
    }
}
