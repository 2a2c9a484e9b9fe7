// Stand-in for the SCADA platform's Administrator start page: the recent projects.
using System.ComponentModel;
using System.Windows.Forms;
using Scada.Admin.App.Code;
using Scada.Admin.Interfaces;

namespace Scada.Admin.App.Forms
{
    public class FrmStartPage : Form, IChildForm
    {
        /// <summary>The key of the start page among the open documents.</summary>
        public static readonly string PageID = "StartPage";

        public FrmStartPage(AppData appData)
        {
            Name = nameof(FrmStartPage);
            var lstRecent = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            lstRecent.Items.AddRange(appData.State.RecentProjects.ToArray());
            Controls.Add(lstRecent);
            Controls.Add(new Label { Text = AppPhrases.RecentProjects, Dock = DockStyle.Top, AutoSize = true });
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChildFormTag ChildFormTag { get; set; }

        /// <summary>The start page holds nothing to save.</summary>
        public void Save()
        {
        }
    }
}
