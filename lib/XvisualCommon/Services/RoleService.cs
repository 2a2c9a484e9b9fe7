using DataBaseStorage;
using Scada.Data.Entities;
using Scada.Data.Tables;
using XvisualCommon.AutoRegister.Attributes;

namespace XvisualCommon.Services
{
    /// <summary>
    /// The roles of the configuration tables, for the roles screen and the view manager.
    /// </summary>
    [RegisterAsService(Lifetime.Singleton)]
    public class RoleService : TableService<Role>
    {
        public RoleService(StaticDataContext dataContext) : base(dataContext) { }

        protected override BaseTable<Role> Table => DataContext.Role;

        /// <summary>The stored roles of a page; pages are numbered from 1.</summary>
        public List<Role> Query(int page, int pageSize) => QueryPage((page - 1) * pageSize, pageSize, null);

        /// <summary>True when the rows are those of the last query, unchanged.</summary>
        public bool Compare(List<Role> rows) => SameAsLastQuery(rows);

        /// <summary>True when a role opens the view first; DefaultPage is "/" and the view's Guid, or the bare Guid.</summary>
        public bool VerifyViewNodeCitedbyId(string viewId)
        {
            return Table.Any(r => string.Equals(r.DefaultPage?.TrimStart('/'), viewId, StringComparison.OrdinalIgnoreCase));
        }

        protected override Role Copy(Role r) => new()
        {
            ID = r.ID,
            Name = r.Name,
            Enabled = r.Enabled,
            Descr = r.Descr,
            DefaultPage = r.DefaultPage
        };

        protected override void SetId(Role row, int id) => row.ID = id;

        protected override bool SameValues(Role a, Role b) =>
            a.ID == b.ID && a.Name == b.Name && a.Enabled == b.Enabled && a.Descr == b.Descr && a.DefaultPage == b.DefaultPage;
    }
}
