/*
 * Creates a new project. The current project is closed first, a dialog collects the name, location
 * and template, and ScadaProject.Create builds the project. Opening is then handed to
 * OpenProjectCommand with the new file name, so the usual loading steps run, and creation errors
 * go to the application's error log through ScadaUiUtils.HandleError.
 */
using System.Windows.Forms;
using CommunityToolkit.Mvvm.Input;
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms;
using Scada.Admin.Project;
using Scada.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;

namespace SelroTor.Commands
{
    [RegisterAsCommand(Key = "NewProject")]
    public partial class NewProjectCommand : CommandBase
    {


        private readonly AppData appData;
        private readonly IDockManager dockManager;
        private readonly IProjectCore projectCore;
        private readonly ICommandCenter cmdCenter;

        public NewProjectCommand(AppData appData, IDockManager dockManager, IProjectCore projectCore, ICommandCenter cmdCenter)
        {
            this.appData = appData;
            this.dockManager = dockManager;
            this.projectCore = projectCore;
            this.cmdCenter = cmdCenter;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {
            using var frmProjectNew = new FrmProjectNew(appData);

            // If the close is cancelled, the method returns before the dialog appears and the
            // current project stays open.
            projectCore.CloseProject(out var cancelled);
            if (cancelled) return;

            // The earlier project is already closed here, so choosing Cancel in the dialog leaves
            // no project open.
            if (frmProjectNew.ShowDialog() == DialogResult.OK)
            {
                dockManager.CloseStartPage();
                if (ScadaProject.Create(frmProjectNew.ProjectName, frmProjectNew.ProjectLocation, frmProjectNew.ProjectTemplate, out ScadaProject newProject, out string errMsg))
                {
                    cmdCenter.GetCommand<OpenProjectCommand>().Execute(newProject.FileName);
                }
                else
                {
                    ScadaUiUtils.HandleError(appData.ErrLog, errMsg);
                }

            }
        }
    }
}
