/*
 * Singleton holding the single open project. It coordinates AppData, the dock manager, the window
 * title, the WinForms main form and the manager tree view models. OpenProject always closes the
 * current project first and stops if that close is cancelled. It then loads the project and its
 * configuration database and publishes CurrentProject. CloseProject reverses this: it prepares
 * table forms, closes views, clears the trees and menus, resets both project references, saves app
 * state and releases SingleInstanceExt. The observable CurrentProject is what CloseProjectCommand
 * watches.
 */
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms;
using Scada.Admin.App.Forms.Tables;
using Scada.Admin.Project;
using Scada.Forms;
using Scada.Lang;
using DryIoc;
using CommunityToolkit.Mvvm.ComponentModel;
using ScadaAdminPresentation.ViewModels.ManagerTree.Assets;
using ScadaAdminPresentation.ViewModels.ManagerTree.Views;
using System.IO;
using System.Windows.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Extensions;
using XvisualCommon.Interfaces;
using XvisualCommon.Providers;
using SelroTor.Commands;
using SelroTor.ViewModels;

namespace SelroTor.Commons;


[RegisterAsService(Lifetime.Singleton, typeof(IProjectCore))]
public partial class ProjectCore : ViewModelBase, IProjectCore
{
    IDockManager dockManager;
    AppData appData;
    IStatusProvider statusProvider;
    ICommandCenter commandCenter;
    IContainer container;

    public ProjectCore(IDockManager dockManager, AppData appData, IStatusProvider statusProvider, ICommandCenter commandCenter, IContainer container)
    {
        this.dockManager = dockManager;
        this.appData = appData;
        this.statusProvider = statusProvider;
        this.commandCenter = commandCenter;
        this.container = container;
    }
    /// <summary>
    /// Resolved from the container on every access rather than injected through the constructor.
    /// </summary>
    private FrmMain frmMain => container.Resolve<FrmMain>();


    /// <summary>
    /// Only FrmBaseTable children get PrepareToClose. Other child forms are left for CloseAllViews.
    /// </summary>
    private void PrepareToCloseAll()
    {
        foreach (IChildForm form in dockManager.ChildForms)
        {
            if (form is FrmBaseTable table) { table.PrepareToClose(); }
        }
    }


    public void OpenProject(string fileName)
    {
        // The current project is closed before fileName is even checked. An empty name therefore
        // still closes the open project and then returns with nothing opened.
        CloseProject(out var cancel);
        if (cancel)
            return;

        using OpenFileDialog dialog = new OpenFileDialog();

        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }

        // open a project
        dockManager.CloseStartPage();
        // When this returns false, the project is not loaded, an error box is shown and the start
        // page is reopened.
        if (SingleInstanceExt.TryOpenProject(fileName))
        {
            dialog.InitialDirectory = Path.GetDirectoryName(fileName);
            appData.CurrentProject = new ScadaProject();

            // A failed Load is only reported. The configuration database is still loaded, and
            // CurrentProject and the title are still set. Only a successful load is added to the
            // recent-project list.
            if (appData.CurrentProject.Load(fileName, out string errMsg))
                appData.State.AddRecentProject(appData.CurrentProject.FileName);
            else
                ScadaUiUtils.HandleError(appData.ErrLog, errMsg);

            LoadConfigDatabase();

            statusProvider.Title = string.Format(AppPhrases.ProjectTitle, appData.CurrentProject.Name);

            // Setting CurrentProject raises change notification, which updates HasOpenedProject and
            // the close command's CanExecute.
            CurrentProject = appData.CurrentProject;
        }
        else
        {
            System.Windows.Forms.MessageBox.Show(Locale.Get("Scada.Admin.App.Forms.FrmMain", "ProjectAlreadyOpenedMessage"),
                 Locale.Get("Scada.Admin.MessageBox", "Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            commandCenter.GetOrDefaultCommand<ShowStartPageCommand>().Execute();
        }
    }

    private bool SaveConfigDatabase()
    {
        if (appData.CurrentProject.ConfigDatabase.Save(out string errMsg))
        {
            return true;
        }
        else
        {
            ScadaUiUtils.HandleError(appData.ErrLog, errMsg);
            return false;
        }
    }

    /// <summary>
    /// Closes the current project.
    /// </summary>
    public void CloseProject(out bool cancel)
    {
        // With no project open there is nothing to close, so the call returns with cancel = false.
        cancel = false;
        if (appData.CurrentProject == null)
            return;

        PrepareToCloseAll();
        // If any view refuses to close, cancel is true and the method returns before any project
        // state is cleared.
        dockManager.CloseAllViews(out cancel);
        if (cancel)
            return;

        container.Resolve<ViewManagerViewModel>().ClearNodes();
        container.Resolve<AssetsManagerViewModel>().ClearNodes();

        frmMain.ShowStatus(null);
        frmMain.SetMenuItemsEnabled();
        frmMain.ProjectTree.Nodes.Clear();
        // Both references are cleared. Setting the observable one drops HasOpenedProject to false
        // and disables CloseProjectCommand.
        appData.CurrentProject = null;
        CurrentProject = null;
        statusProvider.Title = AppPhrases.EmptyTitle;

        // A failure to save app state is only written to the console and does not stop the close.
        if (!appData.SaveState(out string errMsg))
        {
            Console.WriteLine(errMsg);
        }

        // Runs last, after all state is cleared and saved, as the close-side partner of the
        // SingleInstanceExt.TryOpenProject call in OpenProject.
        SingleInstanceExt.Release();
    }


    private void LoadConfigDatabase()
    {
        // Load errors are reported through ScadaUiUtils.HandleError, not thrown, so OpenProject
        // carries on.
        if (!appData.CurrentProject.ConfigDatabase.Load(out string errMsg))
        {
            ScadaUiUtils.HandleError(appData.ErrLog, errMsg);
        }
    }


    [ObservableProperty]
    private ScadaProject _currentProject;

    [ObservableProperty]
    private bool _hasOpenedProject;

    /// <summary>
    /// Keeps HasOpenedProject in step with CurrentProject; it is never set anywhere else.
    /// </summary>
    partial void OnCurrentProjectChanged(ScadaProject value)
    {
        HasOpenedProject = value != null;
    }
}
