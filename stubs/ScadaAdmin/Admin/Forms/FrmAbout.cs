// Stand-in for the SCADA platform's Administrator about box.
using System.Windows.Forms;
using Scada.Admin.App.Code;

namespace Scada.Admin.App.Forms
{
    public class FrmAbout : Form
    {
        private FrmAbout(AppData appData)
        {
            Name = nameof(FrmAbout);
            Text = "About";
            ClientSize = new System.Drawing.Size(360, 120);
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = $"{AppPhrases.EmptyTitle}\r\nVersion {Application.ProductVersion}\r\n{appData.ExeDir}"
            });
        }

        public static void ShowAbout(AppData appData)
        {
            using var form = new FrmAbout(appData);
            form.ShowDialog();
        }
    }
}
