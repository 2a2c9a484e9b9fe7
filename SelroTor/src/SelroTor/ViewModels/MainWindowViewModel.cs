/*
 * Sets up the main window once it has loaded. Load first restores the application state and, when
 * a WinForms main form was injected, loads its resources, translates it and takes the window title
 * from it. It then registers the explorer tool pane and the views for the menu, toolbar and
 * manager regions. Next it opens the project file named by the first command-line argument, or
 * shows the start page when there is none. Last, it binds every shortcut in the command center to
 * the WPF main window.
 */
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using XvisualCommon.AOP.LoadingAOP;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Interfaces;
using Prism.Navigation.Regions;
using XvisualCommon.Commands;
using System.Windows;
using SelroTor.Commands;
using System.IO;
using System.Linq;
using XvisualCommon.Language;
using SelroTor.Views;
using MoreLinq;
using System.Windows.Input;
using XvisualCommon.Providers;

namespace SelroTor.ViewModels;

[RegisterAsService(Lifetime.Singleton)]
public partial class MainWindowViewModel : ObservableObject
{
    #region 字段引用

    /// <summary>框架相关参数配置</summary>
    private readonly AppData appData;
    /// <summary>状态提供者</summary>
    private readonly IStatusProvider statusProvider;
    /// <summary>主窗口</summary>
    private readonly FrmMain frmMain;
    /// <summary>布局管理类</summary>
    private readonly IDockManager dockManager;

    private readonly IRegionManager regionManager;
    private readonly ICommandCenter cmdCenter;
    private readonly StartupEventArgs args;
    private readonly ILanguageManager languageManager;
    private readonly ILoadingManager loadingManager;

    [ObservableProperty]
    private string _title;

    #endregion

    #region 初始化

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0290:使用主构造函数", Justification = "<挂起>")]
    public MainWindowViewModel(AppData appData, IStatusProvider statusProvider, FrmMain frmMain, IDockManager dockManager, IRegionManager regionManager, ICommandCenter cmdCenter, StartupEventArgs args, ILanguageManager languageManager, ILoadingManager loadingManager)
    {
        this.appData = appData;
        this.statusProvider = statusProvider;
        this.frmMain = frmMain;
        this.dockManager = dockManager;
        this.regionManager = regionManager;
        this.cmdCenter = cmdCenter;
        this.args = args;
        this.languageManager = languageManager;
        this.loadingManager = loadingManager;
    }

    #endregion

    #region 对外开放接口
    /// <summary>
    /// Exposes the injected services so that XAML bindings can reach them through this view model.
    /// </summary>
    public ILoadingManager Loading { get => this.loadingManager; }
    public IStatusProvider StatusProvider { get => this.statusProvider; }
    /// <summary>
    /// Null when the injected IDockManager is not the concrete DockManager type.
    /// </summary>
    public DockManager? DockManager => dockManager as DockManager;

    /// <summary>
    /// Looks up the "SelroTor" dictionary on every access, so it always reflects the current
    /// language manager.
    /// </summary>
    public ILanguageDictionary Lang => this.languageManager["SelroTor"];
    #endregion

    #region 外部命令

    [RelayCommand]
    public void Load()
    {
        appData.LoadState(out string errMsg);
        if (frmMain != null)
        {
            frmMain.LoadResource();
            Type formType = frmMain.GetType();
            // The translation key is the form type's full name: a type Foo in namespace A.B gives
            // "A.B.Foo".
            Scada.Forms.FormTranslator.Translate(frmMain, formType.Namespace + "." + formType.Name);
            appData.MainForm = frmMain;
            Title = frmMain.ProductName;
        }

        // The pane caption is looked up by the "Explorer" key in the current "SelroTor"
        // dictionary.
        dockManager.AddTool<ProjectTreeView>(Lang["Explorer"]);
        regionManager.RegisterViewWithRegion<TopMenuView>("TopMenuRegion");
        regionManager.RegisterViewWithRegion<ToolBarView>("ToolBarRegion");

        regionManager.RegisterViewWithRegion<ScadaAdminPresentation.Views.ManagerTree.Views.ViewManangerView>("ViewManagerRegion");
        regionManager.RegisterViewWithRegion<ScadaAdminPresentation.Views.ManagerTree.Assets.AssetsManagerView>("AssetsManagerRegion");
        // A null args, a null Args array or an empty argument list all give null here, which leads
        // to the start page.
        var file = args?.Args?.FirstOrDefault();
        if (file != null && File.Exists(file))
        {
            cmdCenter.GetOrDefaultCommand<OpenProjectCommand>().Execute(file);
        }
        else
        {
            cmdCenter.GetOrDefaultCommand<ShowStartPageCommand>().Execute(null);

        }
        // Each entry pairs a command key with an input gesture; Application.Current.MainWindow
        // must already exist, or adding the binding fails.
        cmdCenter.ShortcutsCommands.ForEach(x =>
        {
            var inputBinding = new InputBinding(cmdCenter.GetCommand(x.Key).ExecuteCommand, x.Value);
            Application.Current.MainWindow.InputBindings.Add(inputBinding);
        });
    }

    #endregion
}
