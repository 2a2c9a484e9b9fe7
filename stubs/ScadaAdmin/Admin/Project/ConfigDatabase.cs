// Stand-in for the SCADA platform's project configuration database: its tables, each kept as a plain XML file in the project's BaseXML folder.
using System.IO;
using Scada.Data.Entities;
using Scada.Data.Tables;

namespace Scada.Admin.Project
{
    public class ConfigDatabase
    {
        public ConfigDatabase(string baseDir)
        {
            BaseDir = baseDir;
            AllTables = [CnlTable, CnlTypeTable, DataTypeTable, RoleTable, UserTable];
        }

        /// <summary>The folder of the table files.</summary>
        public string BaseDir { get; }

        public BaseTable<Cnl> CnlTable { get; } = new("Cnl", "Channels", x => x.CnlNum);
        public BaseTable<CnlType> CnlTypeTable { get; } = new("CnlType", "Channel Types", x => x.CnlTypeID);
        public BaseTable<DataType> DataTypeTable { get; } = new("DataType", "Data Types", x => x.DataTypeID);
        public BaseTable<Role> RoleTable { get; } = new("Role", "Roles", x => x.ID);
        public BaseTable<User> UserTable { get; } = new("User", "Users", x => x.ID);

        public IBaseTable[] AllTables { get; }

        public string GetFileName(IBaseTable table) => Path.Combine(BaseDir, table.Name + ".xml");

        /// <summary>Reads every table; a missing file gives an empty table.</summary>
        public bool Load(out string errMsg)
        {
            foreach (IBaseTable table in AllTables)
            {
                try
                {
                    table.Load(GetFileName(table));
                }
                catch (Exception ex)
                {
                    errMsg = $"Error loading the configuration table {table.Name}: {ex.Message}";
                    return false;
                }
            }

            errMsg = "";
            return true;
        }

        /// <summary>Reads one table again from its file, dropping the changes not saved.</summary>
        public void LoadTable(IBaseTable table)
        {
            table.Load(GetFileName(table));
        }

        public bool SaveTable(IBaseTable table, out string errMsg)
        {
            try
            {
                table.Save(GetFileName(table));
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = $"Error saving the configuration table {table.Name}: {ex.Message}";
                return false;
            }
        }

        /// <summary>Writes every table.</summary>
        public bool Save(out string errMsg)
        {
            foreach (IBaseTable table in AllTables)
            {
                if (!SaveTable(table, out errMsg))
                    return false;
            }

            errMsg = "";
            return true;
        }
    }
}
