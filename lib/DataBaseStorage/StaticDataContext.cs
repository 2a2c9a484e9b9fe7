using Scada.Data.Entities;
using Scada.Data.Tables;

namespace DataBaseStorage
{
    /// <summary>
    /// The configuration tables of the open project's server instance, read from its Config folder
    /// (one file per table, as the configuration database keeps them) and written back there.
    /// </summary>
    public class StaticDataContext
    {
        public BaseTable<Role> Role { get; } = new("Role", "Roles", x => x.ID);
        public BaseTable<User> User { get; } = new("User", "Users", x => x.ID);

        /// <summary>The folder the tables were read from.</summary>
        public string ConfigDir { get; private set; }

        /// <summary>Reads the tables again from the folder; a missing file gives an empty table.</summary>
        public void ReloadDB(string configDir)
        {
            ConfigDir = configDir;
            Role.Load(GetFileName(Role));
            User.Load(GetFileName(User));
        }

        /// <summary>Writes the table to the folder it was read from.</summary>
        public void Save(IBaseTable table)
        {
            table.Save(GetFileName(table));
        }

        private string GetFileName(IBaseTable table) => Path.Combine(ConfigDir, table.Name + ".xml");
    }
}
