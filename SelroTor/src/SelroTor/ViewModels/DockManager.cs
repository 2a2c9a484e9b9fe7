/*
 * Keeps the open document panes and tool panes of an AvalonDock host, and registers itself as the
 * singleton IDockManager. WinForms child forms and WPF views are opened by content id, and an
 * existing pane with that id is activated instead of duplicated. Documents is the collection that
 * every lookup searches, by ContentId or by View, and ActivePane tracks the front document. Every
 * close goes through the private CloseView, which runs close guards, asks whether to save a
 * modified document, and only then removes the pane, sends DocumentClosedMessage and releases the
 * view's resources. CloseAllViews and CloseViewAllButActive call it document by document and stop
 * at the first cancelled close.
 */
using AvalonDock;
using AvalonDock.Themes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DryIoc;
using ScadaAdminPresentation.Extension;
using MoreLinq.Extensions;
using Scada.Admin.Extensions.ExtWebConfig.Forms;
using Scada.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Interfaces;
using XvisualCommon.Language;
using SelroTor.ViewModels.ApplicationOptionNode;
using SelroTor.ViewModels.Messages.DocumentMessage;
using SelroTor.ViewModels.SystemConfig;
using SelroTor.Views.ApplicationOptionNode;
using SelroTor.Views.SystemConfig;

namespace SelroTor.ViewModels;
[RegisterAsService(Lifetime.Singleton, typeof(IDockManager))]
public partial class DockManager : ObservableObject, IDockManager
{
    /// <summary>
    /// Used to reload a table from the configuration database when the user discards edits, and by
    /// SaveConfigDatabase.
    /// </summary>
    private Scada.Admin.App.Code.AppData _appData;

    /// <inheritdoc />
    public ObservableCollection<ToolViewModel> Tools { get; } = new();
    private readonly IContainer _container;
    private readonly IMessenger _messenger;
    private readonly ILanguageManager _languageManager;
    /// <summary>
    /// Dictionary for the "SelroTor" section, which supplies the texts of the save-before-close
    /// prompt.
    /// </summary>
    private ILanguageDictionary _lan;

    #region ObservableProperty


    /// <inheritdoc />
    [ObservableProperty]
    private ObservableCollection<IXvisualView> _documents;
    /// <summary>
    /// Set to each pane as it is added, and to a pane as it is being closed.
    /// </summary>
    [ObservableProperty]
    private IXvisualView _activePane;
    #endregion
    public DockManager(Scada.Admin.App.Code.AppData appData, IContainer container, IMessenger messenger, ILanguageManager languageManager)
    {
        // Created here so that every lookup can search Documents from the first call on.
        Documents = new ObservableCollection<IXvisualView>();

        _appData = appData;
        _container = container;
        _messenger = messenger;
        _languageManager = languageManager;
        _lan = _languageManager["SelroTor"];
    }
    #region 公共方法

    /// <inheritdoc />
    public void SwitchOrActiveWinform<T>(string key, Func<T> getContent, string title = null) where T : Scada.Admin.Interfaces.IChildForm
    {
        // getContent is invoked only when no pane has this key, so the content is never built for
        // a document that is already open.
        var page = Documents.FirstOrDefault(x => x.ContentId == key);
        if (page != null)
        {
            // Dispatcher.Invoke runs the activation synchronously on the UI thread even when the
            // caller is on another thread.
            App.Current.Dispatcher.Invoke(() => { page.IsActive = true; });
        }
        else
        {
            // The factory wraps the child form so that, for an IDocumentForm, the pane title
            // follows the form's Title.
            var newPage = DocumentViewModel.CreateForFrm(getContent.Invoke(), title, key);
            Documents.Add(newPage);

            ActivePane = newPage;
        }

    }

    /// <inheritdoc />
    public void SwitchOrActiveWPF<T>(string key, Func<T> getContent, string title = null) where T : FrameworkElement
    {
        var page = Documents.FirstOrDefault(x => x.ContentId == key);
        if (page != null)
        {
            App.Current.Dispatcher.Invoke(() => { page.IsActive = true; });
        }
        else
        {
            AddView(getContent.Invoke(), title, key);
        }
    }

    /// <inheritdoc />
    public event Action<Scada.Admin.Interfaces.IChildForm> ModifyChange;

    /// <inheritdoc />
    public Scada.Admin.Interfaces.IChildForm ActiveForm => _activePane?.View;

    /// <inheritdoc />
    public IEnumerable<Scada.Admin.Interfaces.IChildForm> ChildForms => Documents.Select(x => x.View);


    /// <inheritdoc />
    public void ActivateView(string contentId)
    {
        var page = Documents.FirstOrDefault(x => x.ContentId == contentId);
        if (page != null)
        {
            page.IsActive = true;
        }
    }

    /// <inheritdoc />
    public void ActivateView(Scada.Admin.Interfaces.IChildForm childForm)
    {
        // Matches on the wrapped View, then activates by ContentId, so if two panes share an id,
        // the first one with that id is activated.
        var page = Documents.FirstOrDefault(x => x.View == childForm);
        if (page != null)
        {
            ActivateView(page.ContentId);
        }
    }

    /// <inheritdoc />
    public void AddView(object control, string title, string contentId, object icon = null)
    {
        var newPage = new DocumentViewModel(control, title, contentId);
        Documents.Add(newPage);
        ActivePane = newPage;
    }

    /// <summary>
    /// Returns null when the form type is neither FrmApplicationOptions nor UserControl, or when
    /// FormArgs[0] is not a known table name; the dynamic value is converted to UserControl on
    /// return.
    /// </summary>
    public UserControl GetViewByPrism(string title, string contentId, Scada.Forms.TreeNodeTag treeNode)
    {
        dynamic ctrl = null;
        
        if (treeNode.FormType == typeof(FrmApplicationOptions))
        {
            // Tag carries the tree node so that CloseView can later identify the view and clear
            // the node's ExistingForm.
            var view = _container.Resolve<ApplicationOptionsView>();
            //切换页面上下文可以显示
            view.Tag = treeNode;
            var model = _container.Resolve<ApplicationOptionsViewModel>();
            model.ContentId = contentId;
            ctrl = view;
        }
        else if (treeNode.FormType == typeof(UserControl)) {
            // FormArgs[0] picks the table view, for example "UserTable" resolves
            // UserControlGridView.
            switch (treeNode.FormArgs[0])
            {
                case "UserTable":
                    {
                        var view = _container.Resolve<UserControlGridView>();
                        //切换页面上下文可以显示
                        view.Tag = treeNode;
                        UserControlGridViewModel model = view.DataContext as UserControlGridViewModel;
                        if (model != null)
                        {
                            model.ContentId = contentId;
                            // IsInit guards Init so that a view model the container hands out
                            // again is not initialised a second time.
                            if (!model.IsInit)
                            {
                                model.Init();
                            }
                        }
                        ctrl = view;
                        break;
                    }
                case "RoleTable":
                    {
                        var view = _container.Resolve<RolesManagerView>();
                        //切换页面上下文可以显示
                        view.Tag = treeNode;
                        RolesManagerViewModel model = view.DataContext as RolesManagerViewModel;
                        if (model != null)
                        {
                            model.ContentId = contentId;
                            if (!model.IsInit)
                            {
                                model.Init();
                            }
                        }
                        ctrl = view;
                        break;
                    }
            }
        }

        return ctrl;
    }
    #endregion

    #region 主题
    /// <inheritdoc />
    public Theme Theme => new Vs2013LightTheme();
    #endregion

    public void AddTool(UIElement content, string title)
    {
        Tools.Add(new ToolViewModel(content, title));
    }

    public void AddTool<T>(string title) where T : UIElement
    {
        // The control is resolved from the container and added under the given title.
        AddTool(_container.Resolve<T>(), title);
    }

    #region 关闭页面
    /// <inheritdoc />
    public void CloseView(string contentId, out bool cancel)
    {
        // A missing id yields null, which the private overload treats as already closed, leaving
        // cancel false.
        CloseView(Documents.FirstOrDefault(x => x.ContentId == contentId), out cancel);
    }

    /// <inheritdoc />
    public void CloseView(Scada.Admin.Interfaces.IChildForm form, out bool cancel)
    {
        CloseView(Documents.FirstOrDefault(x => x.View == form), out cancel);
    }

    /// <summary>
    /// 关闭视图
    /// </summary>
    /// <param name="view"></param>
    private void CloseView(IXvisualView view, out bool cancel)
    {
        // Defaults to false, so only a denied guard or a Cancel answer reports cancellation.
        cancel = false;
        if (view == null)
        {
            return;
        }

        // Runs only after the guards and the save prompt have allowed the close.
        void CloseFunction()
        {
            Documents.Remove(view);
            // Sent after removal, so that receivers no longer find the document in Documents.
            _messenger.Send(new DocumentClosedMessage(view.ContentId, view.View));

            if (view?.View is System.Windows.Forms.Form form)
            {
                form.Close();
            }

            if (view.ControlWPF != null)
            {
                // Present for views built by GetViewByPrism, which put the tree node in Tag.
                var tag = view.ControlWPF.Tag as Scada.Forms.TreeNodeTag;
                if (tag != null)
                {
                    switch (tag.FormArgs[0])
                    {
                        case "UserTable":
                            var usersModel = view.ControlWPF.DataContext as UserControlGridViewModel;
                            if (usersModel != null)
                            {
                                usersModel.CloseClean();
                            }
                            break;
                        case "RoleTable":
                            var rolesModel = view.ControlWPF.DataContext as RolesManagerViewModel;
                            if (rolesModel != null)
                            {
                                rolesModel.CloseClean();
                            }
                            break;
                    }

                    // Clears the node's reference to the closed view.
                    tag.ExistingForm = null;
                }
            }
        }

        // Brought to the front before any guard or prompt, so the user sees which document the
        // question is about.
        ActivePane = view;

        (view?.View as Scada.Admin.App.Forms.Tables.FrmBaseTable)?.PrepareToClose();

        // CanClose returns whether closing is allowed plus an optional reason, which is shown to
        // the user when closing is refused.
        if (view.ControlViewModel is ICloseGuard closeGuard)
        {
            var (allow, reason) = closeGuard.CanClose();
            if (!allow)
            {
                HandleCloseDenied(reason, out cancel);
                return;
            }
        }
        if (view.ControlWPF != null)
        {
            if (view.ControlWPF is ApplicationOptionsView appOptView)
            {
                // The web configuration page inside the options view has its own guard, which is
                // checked as well.
                if (appOptView.contentCtrl.Content is WebConfigView webCfgView)
                {
                    if (webCfgView.DataContext is ICloseGuard webConfigGuard)
                    {
                        var (allow, reason) = webConfigGuard.CanClose();
                        if (!allow)
                        {
                            HandleCloseDenied(reason, out cancel);
                            return;
                        }
                    }
                }
            }
        }

        // Unmodified documents close without asking.
        if (!view.IsModified)
        {
            CloseFunction();
            return;
        }

        // A true result saves and then closes, null cancels, and false discards the edits.
        var result = DialogHelper.ShowYesNoCancel(_lan["ConfirmSaveBeforeExit"], _lan["DialogTitleConfirmSave"]);

        if (result == true)
        {
            view.Save();
            CloseFunction();
        }
        else if (result == null)
        {
            // The document stays open, and callers that close several documents stop here.
            cancel = true;
        }
        else
        {
            // NO
            var table = (view?.View as Scada.Admin.App.Forms.Tables.FrmBaseTable)?.BaseTable; // 获取 FrmBaseTable 对象
            // The table is captured before closing; reloading it afterwards drops the unsaved
            // in-memory edits.
            CloseFunction();

            if (table != null)
            {
                // 放弃本次操作（从数据库重新加载数据）
                _appData.CurrentProject.ConfigDatabase.LoadTable(table);
            }
        }
    }

    /// <summary>
    /// Always reports cancellation; a message is shown only when a non-blank reason is given.
    /// </summary>
    internal static void HandleCloseDenied(string reason, out bool cancel)
    {
        cancel = true;

        if (!string.IsNullOrWhiteSpace(reason))
        {
            DialogHelper.ShowInfo(reason, "", "");
        }
    }

    #region 关闭所有页面
    /// <inheritdoc />
    public void CloseAllViews(out bool cancel)
    {
        cancel = false;

        // Snapshot, because CloseView removes documents from the collection being walked.
        foreach (var document in Documents.ToList())
        {
            CloseView(document, out bool cancelOut);

            if (cancelOut)
            {
                cancel = true;
                return;
            }
        }
    }

    /// <inheritdoc />
    public void CloseViewAllButActive()
    {
        var active = ActivePane;
        // Snapshot so that removing documents does not alter the sequence being enumerated. Each
        // document is closed as CloseAllViews closes it, with its save prompt, and a cancelled
        // close stops here with the remaining documents open.
        foreach (var document in Documents.Where(x => x.ContentId != active.ContentId).ToList())
        {
            // A cancel from one document's guard or save prompt ends the loop here.
            CloseView(document, out bool cancel);
            if (cancel)
                return;
        }
        // CloseView brings each document to the front; the one kept open is active again.
        ActivePane = active;
    }
    #endregion

    public bool HasView(string id)
    {
        return Documents.FirstOrDefault(x => x.ContentId == id) != null;
    }
    #endregion
    /// <inheritdoc />
    public void CloseStartPage()
    {
        // The start page form is closed directly first, and the outcome of CloseView is then
        // ignored.
        var startPage = Documents.FirstOrDefault(x => x.ContentId == Scada.Admin.App.Forms.FrmStartPage.PageID);
        if (startPage != null)
        {
            if (startPage.Control is System.Windows.Forms.Form form)
            {
                form.Close();
            }
        }
        CloseView(Scada.Admin.App.Forms.FrmStartPage.PageID, out bool _);
    }
    /// <inheritdoc />
    public void SaveAll()
    {
        // Saves modified documents in place without closing any of them.
        Documents.Where(x => x.IsModified).ForEach(x =>
        {
            x.Save();
        });
    }

    private bool SaveConfigDatabase()
    {
        // On failure the error is logged through ScadaUiUtils and false is returned.
        if (_appData.CurrentProject.ConfigDatabase.Save(out string errMsg))
            return true;

        ScadaUiUtils.HandleError(_appData.ErrLog, errMsg);
        return false;
    }
    private void SetDocVMEditingMode(bool Editing)
    {
        var _DocVM = ActivePane;
    }
    #region Commands

    /// <summary>
    /// Exposed as a generated command for the docking control's closing event.
    /// </summary>
    [RelayCommand]
    public void OnDocumentClosing(DocumentClosingEventArgs args)
    {
        // Stops AvalonDock from removing the document itself; CloseView then removes it from
        // Documents only when the close is allowed.
        args.Cancel = true;
        CloseView(args.Document.ContentId, out bool cancel);
    }
    #endregion
}
