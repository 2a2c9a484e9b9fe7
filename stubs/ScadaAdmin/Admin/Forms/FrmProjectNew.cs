// Stand-in for the SCADA platform's Administrator new-project dialog: name, location and template.
using System.IO;
using System.Windows.Forms;
using Scada.Admin.App.Code;
using Scada.Admin.Project;

namespace Scada.Admin.App.Forms
{
    public class FrmProjectNew : Form
    {
        private readonly TextBox txtName = new() { Dock = DockStyle.Fill, Text = "NewProject" };
        private readonly TextBox txtLocation = new() { Dock = DockStyle.Fill };
        private readonly ComboBox cbTemplate = new() { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };

        /// <summary>The templates are the project files found under the application's Templates folder.</summary>
        public FrmProjectNew(AppData appData)
        {
            Name = nameof(FrmProjectNew);
            Text = "New Project";
            ClientSize = new System.Drawing.Size(500, 130);
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            txtLocation.Text = appData.State.ProjectDir;

            cbTemplate.Items.Add("");
            if (Directory.Exists(appData.TemplateDir))
                cbTemplate.Items.AddRange(Directory.GetFiles(appData.TemplateDir, "*" + ScadaProject.FileExtension, SearchOption.AllDirectories));
            cbTemplate.SelectedIndex = cbTemplate.Items.Count > 1 ? 1 : 0;

            var btnBrowse = new Button { Text = "..." };
            btnBrowse.Click += (_, _) =>
            {
                using var dialog = new FolderBrowserDialog { SelectedPath = txtLocation.Text };
                if (dialog.ShowDialog() == DialogResult.OK)
                    txtLocation.Text = dialog.SelectedPath;
            };
            var btnOK = new Button { Text = "OK" };
            btnOK.Click += (_, _) =>
            {
                if (ProjectName == "" || ProjectName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    MessageBox.Show("Enter a valid project name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else if (ProjectLocation == "")
                    MessageBox.Show("Enter the project location.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    DialogResult = DialogResult.OK;
            };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.Controls.Add(new Label { Text = "Name", AutoSize = true }, 0, 0);
            layout.Controls.Add(txtName, 1, 0);
            layout.Controls.Add(new Label { Text = "Location", AutoSize = true }, 0, 1);
            layout.Controls.Add(txtLocation, 1, 1);
            layout.Controls.Add(btnBrowse, 2, 1);
            layout.Controls.Add(new Label { Text = "Template", AutoSize = true }, 0, 2);
            layout.Controls.Add(cbTemplate, 1, 2);
            layout.Controls.Add(btnOK, 1, 3);
            layout.Controls.Add(btnCancel, 2, 3);
            Controls.Add(layout);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public string ProjectName => txtName.Text.Trim();
        public string ProjectLocation => txtLocation.Text.Trim();
        /// <summary>The template project file, or empty for an empty project.</summary>
        public string ProjectTemplate => cbTemplate.SelectedItem as string ?? "";
    }
}
