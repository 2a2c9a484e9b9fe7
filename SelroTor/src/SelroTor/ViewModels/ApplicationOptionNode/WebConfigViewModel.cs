using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Scada.Admin.App.Code;
using Scada.Web;
using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.ViewModels.ManagerTree.Views;
using XvisualCommon.Interfaces;

namespace SelroTor.ViewModels.ApplicationOptionNode;

/// <summary>
/// The web options of the open project: whether web users log in, and the view shown first when
/// they do not. They are read from and saved to the web instance's config file.
/// </summary>
public partial class WebConfigViewModel : ViewModelBase, ICloseGuard
{
    private readonly WebConfig _webConfig = new();
    private readonly string _configPath;
    private bool _savedIsLogin;
    private ViewNode _savedDefaultView;

    [ObservableProperty]
    private bool _isLogin;

    [ObservableProperty]
    private ViewNode _defaultView;

    public WebConfigViewModel(AppData appData, ViewManagerViewModel viewManager)
    {
        LoadResourceDictionary("SelroTor");
        _configPath = Path.Combine(appData.CurrentProject.ProjectDir, "Instances", "Default", "XvisualWeb", "config");
        Views = viewManager.ViewList;
        _webConfig.LoadConfigFileByJson(_configPath);

        // The start view is stored as its id, or as a character and its id.
        string id = _webConfig._WebSetting.DefaultView ?? "";
        _savedIsLogin = IsLogin = _webConfig._WebSetting.IsLogin;
        _savedDefaultView = DefaultView = Views.FirstOrDefault(x => x.Id.ToString() == id) ??
            Views.FirstOrDefault(x => id.Length > 0 && x.Id.ToString() == id.Remove(0, 1));
    }

    public List<ViewNode> Views { get; }

    public bool IsModified => IsLogin != _savedIsLogin || DefaultView != _savedDefaultView;

    [RelayCommand]
    private void Save()
    {
        _webConfig._WebSetting.IsLogin = IsLogin;
        _webConfig._WebSetting.DefaultView = DefaultView?.Id?.ToString() ?? "";
        _webConfig.SaveConfigFileByJson(_configPath);
        _savedIsLogin = IsLogin;
        _savedDefaultView = DefaultView;
    }

    /// <summary>
    /// With unsaved options, asks whether to save them; Cancel keeps the document open.
    /// </summary>
    public (bool, string) CanClose()
    {
        if (!IsModified)
            return (true, "");

        switch (DialogHelper.ShowYesNoCancel(this["ConfirmSaveBeforeExit"], this["DialogTitleConfirmSave"]))
        {
            case true:
                Save();
                return (true, "");
            case false:
                return (true, "");
            default:
                return (false, "");
        }
    }
}
