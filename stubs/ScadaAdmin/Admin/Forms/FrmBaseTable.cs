// Stand-in for the SCADA platform's Administrator table form: a grid over a copy of one configuration table, saved to the table's file.
using System.ComponentModel;
using System.Windows.Forms;
using Scada.Admin.Interfaces;
using Scada.Admin.Project;
using Scada.Data.Tables;
using Scada.Forms;

namespace Scada.Admin.App.Forms.Tables
{
    public class FrmBaseTable : Form, IChildForm
    {
        private readonly ConfigDatabase configDatabase;
        private readonly IBindingList editList;
        private readonly DataGridView dataGridView;

        /// <summary>The rows are edited on a copy; the table takes them on Save.</summary>
        public FrmBaseTable(IBaseTable baseTable, ConfigDatabase configDatabase)
        {
            BaseTable = baseTable ?? throw new ArgumentNullException(nameof(baseTable));
            this.configDatabase = configDatabase ?? throw new ArgumentNullException(nameof(configDatabase));
            Name = nameof(FrmBaseTable);
            Text = baseTable.Title;
            editList = baseTable.CreateEditList();
            editList.ListChanged += (_, _) => SetModified(true);
            dataGridView = new DataGridView { Dock = DockStyle.Fill, DataSource = editList };
            // The table entities raise no property change, so a cell edit is caught on the grid.
            dataGridView.CellValueChanged += (_, _) => SetModified(true);
            Controls.Add(dataGridView);
        }

        public IBaseTable BaseTable { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChildFormTag ChildFormTag { get; set; }

        private void SetModified(bool modified)
        {
            if (ChildFormTag != null)
                ChildFormTag.Modified = modified;
        }

        /// <summary>Ends the edit in progress so that it counts.</summary>
        public void PrepareToClose()
        {
            dataGridView.EndEdit();
        }

        public void Save()
        {
            PrepareToClose();
            BaseTable.ReplaceItems(editList);

            if (configDatabase.SaveTable(BaseTable, out string errMsg))
                SetModified(false);
            else
                ScadaUiUtils.HandleError(null, errMsg);
        }
    }
}
