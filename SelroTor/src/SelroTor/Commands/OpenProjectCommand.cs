/*
 * Opens a project file and loads it into the workspace. Execute takes a path from its parameter or
 * from a file dialog and asks IProjectCore to open it. Only if a different project becomes current
 * does it reload the configuration database from the project folder and let the main form and the
 * view and asset trees load. The collaborators are resolved from the container on each property
 * access rather than kept in fields.
 */
using CommunityToolkit.Mvvm.Input;
using DataBaseStorage;
using DryIoc;
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms;
using ScadaAdminPresentation.ViewModels.ManagerTree.Assets;
using ScadaAdminPresentation.ViewModels.ManagerTree.Views;
using System.IO;
using System.Windows.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;

namespace SelroTor.Commands
{
    [RegisterAsCommand(Key = "OpenProject",Shortcut = "Ctrl+O")]
    internal partial class OpenProjectCommand : CommandBase
    {
        private readonly IContainer container;

        public OpenProjectCommand(IContainer container)

        {
            this.container = container;
        }

        private IProjectCore projectCore => container.Resolve<IProjectCore>();
        private AppData appData => container.Resolve<AppData>();
        private FrmMain frmMain => container.Resolve<FrmMain>();
        private ViewManagerViewModel viewManagerViewModel=>container.Resolve<ViewManagerViewModel>();
        private AssetsManagerViewModel assetsManagerViewModel => container.Resolve<AssetsManagerViewModel>();
        private StaticDataContext DataContext => container.Resolve<StaticDataContext>();

        [RelayCommand]
        public override void Execute(object parameter = null)
        {

            // A parameter that is not a string becomes null and, like an empty string, leads to
            // the file dialog.
            string projectPath = parameter as string;
            if (string.IsNullOrEmpty(projectPath))
            {
                using var fileDialog = new OpenFileDialog();
                fileDialog.InitialDirectory = appData.State.ProjectDir;
                fileDialog.Filter = "XvisualProjects|*.xvproj";
                fileDialog.FileName = "";

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    projectPath = fileDialog.FileName;
                }
                else
                {
                    return;
                }
            }

            // This snapshot lets the reference comparison below tell whether OpenProject produced
            // a new project.
            var previous = projectCore.CurrentProject;
            projectCore.OpenProject(projectPath);
            // No new project: the close was cancelled or another instance holds the file.
            if (projectCore.CurrentProject == null || projectCore.CurrentProject == previous)
                return;
            // For a ProjectDir of D:\Plant the database is read from
            // D:\Plant\Instances\Default\XvisualServer\Config, and this reload happens before the
            // form and the trees load.
            DataContext.ReloadDB(Path.Combine(projectCore.CurrentProject.ProjectDir, "Instances", "Default", "XvisualServer", "Config"));
            frmMain.OpneProject();
            viewManagerViewModel.LoadNodes();
            assetsManagerViewModel.LoadNodes();
        }
    }
}
