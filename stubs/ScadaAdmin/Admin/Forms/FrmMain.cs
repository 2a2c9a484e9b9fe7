// Stand-in for the SCADA platform's Administrator main form: the explorer tree of the open project and the menu handlers that the IDE calls.
using System.IO;
using System.Windows.Forms;
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms.Tables;
using Scada.Admin.Extensions;
using Scada.Admin.Extensions.ExtWebConfig.Forms;
using Scada.Admin.Project;
using Scada.Data.Tables;
using Scada.Forms;
using Scada.Lang;
using XvisualCommon.Config;

namespace Scada.Admin.App.Forms
{
    /// <summary>
    /// The main form. The IDE shows only its ProjectTree and calls its handlers; the host that
    /// shows the tree opens what a node's TreeNodeTag names.
    /// </summary>
    public class FrmMain : Form
    {
        private readonly AppData appData;
        private readonly ToolStripStatusLabel lblStatus = new();
        private readonly ToolStripMenuItem miBaseReload;
        private readonly ToolStripMenuItem miDeploy;

        public FrmMain(AppData appData)
        {
            this.appData = appData ?? throw new ArgumentNullException(nameof(appData));
            Name = nameof(FrmMain);
            Text = AppPhrases.EmptyTitle;

            var menuStrip = new MenuStrip { Name = "menuMain" };
            miBaseReload = new ToolStripMenuItem("Reload Configuration Database", null, miBaseReload_Click, nameof(miBaseReload));
            miDeploy = new ToolStripMenuItem("Deploy", null,
                new ToolStripMenuItem("Instance Profile", null, miDeployInstanceProfile_Click, "miDeployInstanceProfile"),
                new ToolStripMenuItem("Download Configuration", null, miDeployDownloadConfig_Click, "miDeployDownloadConfig"),
                new ToolStripMenuItem("Upload Configuration", null, miDeployUploadConfig_Click, "miDeployUploadConfig"),
                new ToolStripMenuItem("Instance Status", null, miDeployInstanceStatus_Click, "miDeployInstanceStatus"))
            { Name = nameof(miDeploy) };
            menuStrip.Items.Add(miBaseReload);
            menuStrip.Items.Add(miDeploy);
            menuStrip.Items.Add(new ToolStripMenuItem("Tools", null,
                new ToolStripMenuItem("Options", null, miToolsOptions_Click, "miToolsOptions"),
                new ToolStripMenuItem("Language", null, miToolsCulture_Click, "miToolsCulture"))
            { Name = "miTools" });

            ProjectTree = new TreeView { Name = "tvExplorer", Dock = DockStyle.Fill, HideSelection = false };
            Controls.Add(ProjectTree);
            Controls.Add(menuStrip);
            Controls.Add(new StatusStrip { Items = { lblStatus } });
            MainMenuStrip = menuStrip;
            SetMenuItemsEnabled();
        }

        /// <summary>The explorer tree of the open project.</summary>
        public TreeView ProjectTree { get; }

        /// <summary>Loads the phrases of the culture (English when the culture has none), then tells the extensions that the main form is loaded.</summary>
        public void LoadResource()
        {
            string fileName = Path.Combine(appData.LangDir, $"ScadaAdmin.{Locale.Culture.Name}.xml");
            if (!File.Exists(fileName))
                fileName = Path.Combine(appData.LangDir, "ScadaAdmin.en-GB.xml");

            if (File.Exists(fileName) && !Locale.LoadDictionaries(fileName, out string errMsg))
                appData.ErrLog.WriteError(errMsg);

            EventAggregator.OnMainFormLoaded(this);
        }

        public void ShowStatus(string text)
        {
            lblStatus.Text = text ?? "";
        }

        public void SetMenuItemsEnabled()
        {
            bool projectIsOpen = appData.CurrentProject != null;
            miBaseReload.Enabled = projectIsOpen;
            miDeploy.Enabled = projectIsOpen;
        }

        /// <summary>Fills the explorer with the open project: the configuration tables, the users, the roles and the application options.</summary>
        public void OpneProject()
        {
            ProjectTree.BeginUpdate();
            ProjectTree.Nodes.Clear();
            ScadaProject project = appData.CurrentProject;

            if (project != null)
            {
                ConfigDatabase configDatabase = project.ConfigDatabase;
                TreeNode projectNode = ProjectTree.Nodes.Add(project.Name);
                TreeNode baseNode = projectNode.Nodes.Add(AppPhrases.BaseNode);

                foreach (IBaseTable table in configDatabase.AllTables)
                {
                    if (table != configDatabase.RoleTable && table != configDatabase.UserTable)
                        baseNode.Nodes.Add(new TreeNode(table.Title) { Tag = new TreeNodeTag(typeof(FrmBaseTable), table, configDatabase) });
                }

                projectNode.Nodes.Add(new TreeNode(AppPhrases.UsersNode)
                { Tag = new TreeNodeTag(typeof(System.Windows.Controls.UserControl), "UserTable") });
                projectNode.Nodes.Add(new TreeNode(AppPhrases.RolesNode)
                { Tag = new TreeNodeTag(typeof(System.Windows.Controls.UserControl), "RoleTable") });
                projectNode.Nodes.Add(new TreeNode(AppPhrases.OptionsNode)
                { Tag = new TreeNodeTag(typeof(FrmApplicationOptions), appData) });
                projectNode.Expand();
            }

            ProjectTree.EndUpdate();
            SetMenuItemsEnabled();
        }

        /// <summary>Edits the application options; they are saved at once and some apply after a restart.</summary>
        public void miToolsOptions_Click(object sender, EventArgs e)
        {
            var propertyGrid = new PropertyGrid { SelectedObject = appData.AppConfig, Dock = DockStyle.Fill };
            if (DialogBuilder.Show("Options", propertyGrid, 400, 300) == DialogResult.OK)
                SaveConfig();
            else if (File.Exists(appData.ConfigFileName))
                appData.AppConfig.Load(appData.ConfigFileName, out _);
        }

        /// <summary>Chooses the culture among those that have phrases; it applies after a restart.</summary>
        public void miToolsCulture_Click(object sender, EventArgs e)
        {
            var comboBox = new ComboBox { Dock = DockStyle.Top, Text = appData.Culture };
            if (Directory.Exists(appData.LangDir))
            {
                foreach (string fileName in Directory.EnumerateFiles(appData.LangDir, "ScadaAdmin.*.xml"))
                {
                    comboBox.Items.Add(Path.GetFileNameWithoutExtension(fileName).Substring("ScadaAdmin.".Length));
                }
            }
            // The IDE's own dictionaries are one folder a language under Languages.
            if (Directory.Exists(LanguageConfig.LanguagesDir))
            {
                foreach (string dir in Directory.EnumerateDirectories(LanguageConfig.LanguagesDir))
                {
                    comboBox.Items.Add(Path.GetFileName(dir));
                }
            }

            if (DialogBuilder.Show("Language", comboBox, 300, 100) == DialogResult.OK)
            {
                appData.AppConfig.Culture = comboBox.Text.Trim();
                SaveConfig();
            }
        }

        private void SaveConfig()
        {
            if (appData.AppConfig.Save(appData.ConfigFileName, out string errMsg))
                MessageBox.Show(AppPhrases.RestartNeeded, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                ScadaUiUtils.HandleError(appData.ErrLog, errMsg);
        }

        /// <summary>Reads the configuration database of the open project again from its files.</summary>
        public void miBaseReload_Click(object sender, EventArgs e)
        {
            if (appData.CurrentProject == null)
                return;

            if (appData.CurrentProject.ConfigDatabase.Load(out string errMsg))
                ShowStatus(AppPhrases.BaseReloaded);
            else
                ScadaUiUtils.HandleError(appData.ErrLog, errMsg);
        }

        // Deployment exchanges files and commands with the servers of remote instances, which are
        // not part of this stand-in: these handlers only say so.
        public void miDeployInstanceProfile_Click(object sender, EventArgs e) => ShowDeployNotSupported();

        public void miDeployDownloadConfig_Click(object sender, EventArgs e) => ShowDeployNotSupported();

        public void miDeployUploadConfig_Click(object sender, EventArgs e) => ShowDeployNotSupported();

        public void miDeployInstanceStatus_Click(object sender, EventArgs e) => ShowDeployNotSupported();

        private void ShowDeployNotSupported()
        {
            MessageBox.Show(AppPhrases.DeployNotSupported, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>Builds the plain dialogs of the stand-in forms: a control above OK and Cancel.</summary>
    internal static class DialogBuilder
    {
        public static DialogResult Show(string title, Control content, int width, int height)
        {
            using var form = new Form
            {
                Text = title,
                ClientSize = new System.Drawing.Size(width, height),
                StartPosition = FormStartPosition.CenterScreen,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false
            };
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange([btnCancel, btnOK]);
            form.Controls.Add(content);
            form.Controls.Add(buttons);
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
            return form.ShowDialog();
        }
    }
}
