/*
 * Backs an editable, paged grid of users. Users and roles are loaded through UserService and
 * RoleService into UserAll and AllRoles, and each page is copied into UserModels as UserModel
 * rows. Each row's EditedType records whether it was added, edited or marked for removal, and weak
 * property-change handlers check names and passwords as they change. HasErrors and HasUpdate
 * together enable the upload command. JudgeUserDataUnchanged must run before SubmitPage, because
 * it rebuilds the add, remove and edit lists from the rows. Page changes, searches and tab closing
 * first ask whether to save unsaved changes.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DataBaseStorage;
using DryIoc;
using DryIoc.ImTools;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Prism.DryIoc;
using Prism.Ioc;
using ScadaAdminPresentation.Extension;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using XvisualCommon.AOP.LoadingAOP;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Interfaces;
using XvisualCommon.Language;
using XvisualCommon.Providers;
using XvisualControls.Extension;
using SelroTor.Converters;
using SelroTor.Messages;
using SelroTor.Models;
using SelroTor.Providers;
using XvisualCommon.Services;
using Scada.Data.Entities;

namespace SelroTor.ViewModels.SystemConfig
{
    /// <summary>
    /// 用户配置界面VM
    /// </summary>
    [RegisterAsService(Lifetime.Transient)]
    public partial class UserControlGridViewModel : ViewModelBase, IDisposable, ICloseGuard
    {
        private DryIoc.IContainer? _container;
        /// <summary>
        /// UpdateIsModified searches this manager's documents for the one whose ContentId matches,
        /// to set or clear its modified marker.
        /// </summary>
        private DockManager? _DockManager;
        /// <summary>
        /// True while the grid pages through SearchAllUsers rather than UserAll. PageChangedExecute
        /// picks its source from this flag, and SearchExecute sets or clears it.
        /// </summary>
        private bool SearchFlag;
        /// <summary>
        /// UsersEdit, UsersAdd and UsersRemove are cleared and refilled from the rows on every call
        /// to JudgeUserDataUnchanged. They are then handed to SubmitPage, and they are emptied
        /// again after a save or a discard.
        /// </summary>
        private List<User> UsersEdit { get; set; } = new List<User>();
        private List<User> UsersAdd { get; set; } = new List<User>();
        private List<User> UsersRemove { get; set; } = new List<User>();
        /// <summary>
        /// Rows marked for deletion by DelLineBtn. Those rows stay in UserModels, so
        /// JudgeUserDataUnchanged builds UsersRemove from this list.
        /// </summary>
        private List<UserModel> RemoveUserModels = new List<UserModel>();
        /// <summary>
        /// UpdateIsModified compares this value with each dock document's ContentId to find the tab
        /// that shows this grid.
        /// </summary>
        public string ContentId { get; set; }
        /// <summary>
        /// Set to true at the end of Init and back to false in CloseClean.
        /// </summary>
        public bool IsInit { get; set; }
        private UserService UserService { get; set; }
        public RoleService RoleService { get; set; }
        /// <summary>
        /// Every role from the last InitRolesAll, including disabled roles and Guest. AllRoles
        /// keeps only part of it.
        /// </summary>
        private List<Role> RoleList { get; set; }
        /// <summary>
        /// Holds the result of a load until it is copied into UserAll. Clearing it afterwards does
        /// not empty UserAll, because the ObservableCollection constructor copies the items.
        /// </summary>
        private List<User> UserList { get; set; }
        /// <summary>
        /// Users that matched the last non-empty search. While SearchFlag is set, pages are cut
        /// from this list.
        /// </summary>
        private List<User> SearchAllUsers { get; set; } = new List<User>();
        /// <summary>
        /// Found by the exact name "Guest" in InitRolesAll. UserModelCloneToUser gives its ID to a
        /// user with no role selected, and CellEditEndingExecute compares against it.
        /// </summary>
        private Role GuestRole = new();
        #region 属性
        /// <summary>
        /// 语言字典
        /// </summary>
        private ILanguageDictionary? _LanguageManager;
        /// <summary>
        /// Holds the "SelroTor" section of the language manager. Column headers are built from its
        /// strings, and CellEditEndingExecute tells columns apart by comparing headers with the
        /// same strings.
        /// </summary>
        public ILanguageDictionary LanguageManager
        {
            get { return _LanguageManager; }
            set { SetProperty(ref _LanguageManager, value); }
        }

        /// <summary>
        /// Filled by InitDataGridColumns. The setter raises no change notification, so the grid
        /// only sees content changes made to this same instance.
        /// </summary>
        private ObservableCollection<DataGridColumn> _DataGridColumns = new ObservableCollection<DataGridColumn>();
        public ObservableCollection<DataGridColumn> DataGridColumns
        {
            get { return _DataGridColumns; }
            set { _DataGridColumns = value; }
        }
        /// <summary>
        /// Replaced with a copy of UserModels whenever a page of UserAll is loaded, and before the
        /// first search replaces the rows.
        /// </summary>
        private List<UserModel> userModelsCloneList = new List<UserModel>();
        private ObservableCollection<UserModel> _UserModels = new ObservableCollection<UserModel>();
        /// <summary>
        /// Rows of the current page. The constructor hooks CollectionChanged on the initial
        /// instance only, and the shown code always changes that instance in place.
        /// </summary>
        public ObservableCollection<UserModel> UserModels
        {
            get { return _UserModels; }
            set { SetProperty(ref _UserModels, value); }
        }
        private ObservableCollection<User> _UserAll = new ObservableCollection<User>();
        /// <summary>
        /// Every stored user as last loaded. It is the paging source, the reference for
        /// duplicate-name checks across all pages, and the baseline that tells whether a cell edit
        /// changed anything.
        /// </summary>
        public ObservableCollection<User> UserAll
        {
            get { return _UserAll; }
            set { _UserAll = value; }
        }
        private bool? _AreAllItemsSelected = false;
        /// <summary>
        /// Bound two-way to the header check box. RefreshAllSelectedState keeps it in step with the
        /// rows.
        /// </summary>
        public bool? AreAllItemsSelected
        {
            get { return _AreAllItemsSelected; }
            set { SetProperty(ref _AreAllItemsSelected, value); }
        }
        private ObservableCollection<Role> _AllRoles = new ObservableCollection<Role>();

        /// <summary>
        /// Only enabled roles other than Guest. Role names and role IDs are mapped through this
        /// list in both directions.
        /// </summary>
        public ObservableCollection<Role> AllRoles
        {
            get { return _AllRoles; }
            set { _AllRoles = value; }
        }
        private ObservableCollection<string> _AllRoleName = new ObservableCollection<string>();

        /// <summary>
        /// Role names parallel to AllRoles. This is the ItemsSource of the CheckComboBox in the
        /// permissions editing template.
        /// </summary>
        public ObservableCollection<string> AllRoleName
        {
            get { return _AllRoleName; }
            set { _AllRoleName = value; }
        }

        /// <summary>
        /// 标题行是否有选择行
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(DelLineBtnCommand))]
        private bool _anyItemsSelected;
        /// <summary>
        /// 用户数据是否有错误
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(UploadBtnCommand))]
        private bool hasErrors;

        /// <summary>
        /// 用户数据是否已修改
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(UploadBtnCommand))]
        private bool hasUpdate;

        /// <summary>
        /// Always at least 1. When the count exceeds PageSize it is the count divided by PageSize,
        /// rounded up: 23 users at 10 per page gives 23 / 10 + 1 = 3, 20 users gives 2, and 7 users
        /// gives 1.
        /// </summary>
        private int _TotalPages;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPages
        {
            get { return _TotalPages; }
            set { SetProperty(ref _TotalPages, value); }
        }

        /// <summary>
        /// Holds the size of UserAll, or the number of search matches while a search is active.
        /// </summary>
        private int _TotalItems;
        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalItems
        {
            get { return _TotalItems; }
            set { SetProperty(ref _TotalItems, value); }
        }
        /// <summary>
        /// Holds the four labels added by InitPagesParameter.
        /// </summary>
        private ObservableCollection<string> _PageSizeOptions = new ObservableCollection<string>();
        /// <summary>
        /// 显示条数
        /// </summary>
        public ObservableCollection<string> PageSizeOptions
        {
            get { return _PageSizeOptions; }
            set { _PageSizeOptions = value; }
        }

        private int oldPageSize;
        private int _PageSize;

        public int PageSize
        {
            get { return _PageSize; }
            set
            {
                // Saved before SetProperty so JudgeUserDataUnchanged can query the page size that was
                // in effect before the change. On the first assignment the stored size is still 0,
                // so 10 is recorded instead.
                oldPageSize = _PageSize > 0 ? _PageSize : 10;
                SetProperty(ref _PageSize, value);
            }
        }

        /// <summary>
        /// Holds the page number in effect before the last change, or 1 when there was none.
        /// JudgeUserDataUnchanged passes _OldCurrentPage - 1 as a zero-based page index, so moving
        /// from page 3 to page 4 leaves 3 here and queries index 2.
        /// </summary>
        private int _OldCurrentPage;
        private int _CurrentPage;

        public int CurrentPage
        {
            get { return _CurrentPage; }
            set
            {
                _OldCurrentPage = _CurrentPage > 0 ? _CurrentPage : 1;
                SetProperty(ref _CurrentPage, value);
            }
        }
        /// <summary>
        /// Starts true. While it is true, a search with text first copies UserModels into
        /// userModelsCloneList. Any search with text, whether it matches or not, sets it to false.
        /// </summary>
        private bool IsRecover = true;
        private string _SearchText;
        /// <summary>
        /// SearchExecute treats null, empty and whitespace-only text as a request to show all users
        /// again.
        /// </summary>
        public string SearchText
        {
            get { return _SearchText; }
            set { SetProperty(ref _SearchText, value); }
        }
        private string _Watermark;
        /// <summary>
        /// 搜索框水印文字
        /// </summary>
        public string Watermark
        {
            get { return _Watermark; }
            set { SetProperty(ref _Watermark, value); }
        }
        [RelayCommand]
        private void SelectItemAllCheck()
        {
            // Runs after a click on the header box, whose two-way binding has already stored the
            // new value. A null value leaves the rows alone. Rows with ID 1 or 2 are never
            // changed. Each IsSelect change triggers OnItemIsSelectPropertyChanged, which
            // recomputes the header state.
            if (AreAllItemsSelected.HasValue)
            {
                bool isChecked = AreAllItemsSelected.Value;
                foreach (var item in UserModels)
                {
                    if (item.ID != 1 && item.ID != 2)
                    {
                        item.IsSelect = isChecked;
                    }
                }
            }
        }


        public RelayCommand HeaderCheckCommand { get; set; }
        [RelayCommand]
        private async Task OnPageChanging(XvisualControls.Args.PageChangingEventArgs arg)
        {
            // The pager applies the page change only when this is true, so choosing Cancel, or
            // choosing to save while rows have errors, keeps the current page.
            arg.AllowChange = await ConfirmProceedWithUnsavedChangesAsync();
        }
        public RelayCommand PageChangeCommand { get; set; }
        public RelayCommand AddLineBtnCommand { get; set; }
        /// <summary>
        /// 搜索数据按钮
        /// </summary>
        public RelayCommand SearchCommand { get; set; }
        public RelayCommand JumpPageCheckCommand { get; set; }
        public RelayCommand<DataGridCellEditEndingEventArgs> CellEditEndingCommand { get; set; }
        #endregion
        #region 初始化
        public UserControlGridViewModel(DryIoc.IContainer container, ILanguageManager languageManager, DockManager dockManager, UserService userService, RoleService roleService)
        {
            // Init loads roles, users and paging, InitDataGridColumns builds the columns, and only
            // then are the role messages registered. HasUpdate is set back to false at the end,
            // because validating the newly loaded rows set it to true.
            _container = container;
            UserService = userService;
            RoleService = roleService;
            LanguageManager = languageManager["SelroTor"];
            _DockManager = dockManager;
            // A static property, so the text applies to every use of the converter, not only this
            // grid.
            PageSizeSelectStrToIntConverter.ItemAndPage = LanguageManager["ItemAndPage"];

            //只添加1个CollectionChanged的处理方法，防止多次添加，该方法内检查New/AddItem是否为空，防止重复移除从而将上一次事件移除
            _UserModels.CollectionChanged -= CollectionChanged;
            _UserModels.CollectionChanged += CollectionChanged;
            Init();
            InitDataGridColumns();
            // Each MessageRole sent through the default messenger reaches UpdateDataGridFromRoles.
            // Dispose ends the registration.
            WeakReferenceMessenger.Default.Register<MessageRole>(this, UpdateDataGridFromRoles);
            HasUpdate = false;
        }

        private void UpdateDataGridFromRoles(object recipient, MessageRole messageRole)
        {
            // First reloads AllRoles, AllRoleName and GuestRole from the store. Then, for each
            // removed role, its name is taken out of every row on the current page that lists it,
            // and the tab is marked as modified. Rows on other pages are not touched, and no row's
            // EditedType changes here.
            InitRolesAll();
            if (messageRole.RemoveRoles.Count > 0)
            {
                foreach (var item in messageRole.RemoveRoles)
                {
                    foreach (var userModel in UserModels)
                    {
                        // The match is exact and case-sensitive. Each row loses at most one entry
                        // per removed role.
                        string roleName = userModel.RolesStrItems.FirstOrDefault(s => s.Equals(item.Name));
                        if (roleName != null)
                        {
                            userModel.RolesStrItems.Remove(roleName);
                            UpdateIsModified(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 集合变更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers are attached through PropertyChangedEventManager, so each one fires only
            // for its named property. Removing them before adding them keeps a row that is added
            // again from getting a second copy of a handler.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is INotifyPropertyChanged ev)
                    {
                        //弱事件可以防止重复注册，
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemPropertyChanged, nameof(UserModel.DisplayNameModel));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemPropertyChanged, nameof(UserModel.NameModel));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemIsSelectPropertyChanged, nameof(UserModel.IsSelect));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemPropertyChanged, nameof(UserModel.PasswordModel));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemEnablePropertyChanged, nameof(UserModel.EnabledModel));

                        PropertyChangedEventManager.AddHandler(ev, OnItemPropertyChanged, nameof(UserModel.DisplayNameModel));
                        PropertyChangedEventManager.AddHandler(ev, OnItemPropertyChanged, nameof(UserModel.NameModel));
                        PropertyChangedEventManager.AddHandler(ev, OnItemIsSelectPropertyChanged, nameof(UserModel.IsSelect));
                        PropertyChangedEventManager.AddHandler(ev, OnItemPropertyChanged, nameof(UserModel.PasswordModel));
                        PropertyChangedEventManager.AddHandler(ev, OnItemEnablePropertyChanged, nameof(UserModel.EnabledModel));
                    }
                    // Each added row is checked right away on all three fields. A new blank row
                    // from AddLineBtnExecute therefore shows the "can't be empty" errors at once,
                    // and HasErrors turns true, which disables the upload.
                    ValidCurrentPage((UserModel)item, nameof(UserModel.DisplayNameModel));
                    ValidCurrentPage((UserModel)item, nameof(UserModel.NameModel));
                    ValidCurrentPage((UserModel)item, nameof(UserModel.PasswordModel));
                }
            }

            // ObservableCollection.Clear raises a Reset with no OldItems, so rows removed by Clear
            // skip this branch. Single removals, such as RemoveAt in DelLineBtn, do reach it.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (var item in e.OldItems)
                {
                    if (item is INotifyPropertyChanged ev)
                    {
                        //取消弱事件，这里一定要取消两个事件，不然之前文本列中的文本更改之后会关联到LoginAccount
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemPropertyChanged, nameof(UserModel.DisplayNameModel));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemPropertyChanged, nameof(UserModel.NameModel));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemIsSelectPropertyChanged, nameof(UserModel.IsSelect));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemPropertyChanged, nameof(UserModel.PasswordModel));
                        PropertyChangedEventManager.RemoveHandler(ev, OnItemEnablePropertyChanged, nameof(UserModel.EnabledModel));
                    }
                }
            }
        }
        private void OnItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only DisplayNameModel, NameModel and PasswordModel are routed here, so every call
            // runs the branch of ValidCurrentPage for that field.
            if (sender is UserModel item)
            {
                ValidCurrentPage(item, e.PropertyName);
            }
        }
        private void OnItemIsSelectPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any IsSelect change on any row recomputes AnyItemsSelected and the header box's
            // state.
            RefreshAllSelectedState();
        }
        private void OnItemEnablePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Rows built by UserCloneToUserModel get EnabledModel before they join UserModels, so
            // loading a page does not reach this handler. Only rows with EditedType NoChange
            // become Edited, so added rows and rows marked for removal keep their state.
            if (sender is UserModel item)
            {
                if (item.EditedType == EditType.NoChange)
                {
                    item.EditedType = EditType.Edited;
                    UpdateIsModified(true);
                }
            }
            HasUpdate = true;
        }
        /// <summary>
        /// 检查各个单元格的值正确性
        /// </summary>
        /// <param name="userModel"></param>
        /// <param name="PropertyName"></param>
        private void ValidCurrentPage(UserModel userModel, string PropertyName)
        {
            // Each field branch either sets an error, recomputes the flags and returns, or clears
            // the error and falls through. Every path ends with HasUpdate true and HasErrors
            // recomputed over the rows not marked Remove. An unknown property name only reaches
            // the final recompute.
            if (PropertyName.Equals(nameof(UserModel.DisplayNameModel)))
            {
                if (string.IsNullOrWhiteSpace(userModel.DisplayNameModel))
                {
                    userModel.SetDisplayNameModelError(LanguageManager["UserNameCantNull"]);
                    HasUpdate = true;
                    HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }
                // Names are trimmed and lower-cased before comparing. The check covers other rows
                // on the page, matched by ID rather than by reference, and stored users with a
                // different ID. For example, a row with ID 5 typed as "Bob " clashes with a stored
                // "bob" whose ID is 9. Both counts are added up, but only rows on this page get
                // the error.
                IEnumerable<UserModel> sameNamesInCur = UserModels.Where(x => x.ID != userModel.ID && x?.DisplayNameModel?.Trim()?.ToLower() == userModel.DisplayNameModel.Trim().ToLower());//根据用户名判断其他行以确定是否重复，忽略大小写判断是否重复
                int sameNamesInAllPage = UserAll.Where(x => x.ID != userModel.ID).Count(x => x?.DisplayName?.Trim()?.ToLower() == userModel.DisplayNameModel.Trim().ToLower());
                if (sameNamesInCur.Count() + sameNamesInAllPage > 0)
                {
                    foreach (var item in sameNamesInCur)
                    {
                        item.SetDisplayNameModelError(LanguageManager["UserNameAlreadyExists"]);
                    }
                    userModel.SetDisplayNameModelError(LanguageManager["UserNameAlreadyExists"]);
                    HasUpdate = true;
                    HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }
                else
                {
                    // This row's error is cleared, and a row flagged earlier as the other side of
                    // a duplicate is validated again, so its error goes with the clash.
                    userModel.ClearErrors(nameof(UserModel.DisplayNameModel));
                    foreach (var other in UserModels.Where(x => x != userModel && x.GetErrors(nameof(UserModel.DisplayNameModel)).Cast<string>().Any()).ToList())
                        ValidCurrentPage(other, nameof(UserModel.DisplayNameModel));
                }

            }
            else if (PropertyName.Equals(nameof(UserModel.NameModel)))
            {
                if (string.IsNullOrWhiteSpace(userModel.NameModel))
                {
                    userModel.SetNameModelError(LanguageManager["LoginAccountCantNull"]);
                    HasUpdate = true;
                    HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }
                // Works the same way as the display-name check, but on NameModel against the
                // stored Name.
                IEnumerable<UserModel> sameNamesInCur = UserModels.Where(x => x.ID != userModel.ID && x?.NameModel?.Trim()?.ToLower() == userModel.NameModel.Trim().ToLower());//根据登录名判断其他行以确定是否重复，忽略大小写判断是否重复
                int sameNamesInAllPage = UserAll.Where(x => x.ID != userModel.ID).Count(x => x?.Name?.Trim()?.ToLower() == userModel.NameModel.Trim().ToLower());//使用数据查询其他项是否有登录名相同
                if (sameNamesInCur.Count() + sameNamesInAllPage > 0)
                {
                    foreach (var item in sameNamesInCur)
                    {
                        item.SetNameModelError(LanguageManager["AccountAlreadyExists"]);
                    }
                    userModel.SetNameModelError(LanguageManager["AccountAlreadyExists"]);
                    HasUpdate = true;
                    HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }
                else
                {
                    userModel.ClearErrors(nameof(UserModel.NameModel));
                    // The filter is copied with ToList before the loop, because the recursive
                    // calls add and remove errors on rows that the query is still reading.
                    foreach (var other in UserModels.Where(x => x != userModel && x.GetErrors(nameof(UserModel.NameModel)).Cast<string>().Any()).ToList())
                        ValidCurrentPage(other, nameof(UserModel.NameModel));
                }

            }
            else if (PropertyName.Equals(nameof(UserModel.PasswordModel)))
            {
                // A password is only checked for being empty. No duplicate check is done on it.
                if (string.IsNullOrWhiteSpace(userModel.PasswordModel))
                {
                    userModel.SetNamePasswordError(LanguageManager["PasswordCantNull"]);
                    HasUpdate = true;
                    HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }
                else
                {
                    userModel.ClearErrors(nameof(UserModel.PasswordModel));
                }

            }
            HasUpdate = true;
            HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);


        }
        private void RefreshAllSelectedState()
        {
            // Rows marked Remove are ignored in every count. For example, with three visible
            // selectable rows of which two are checked, AnyItemsSelected is true, allSelected is
            // false, and the header box becomes null.
            AnyItemsSelected = UserModels.Where(x => x.EditedType != EditType.Remove)
               .Any(x => x.IsSelect);

            var allSelected = UserModels.Where(x => x.EditedType != EditType.Remove && x.IsDefult).All(x => x.IsSelect);
            // The header box is three-state: false when none are selected, true when all are, and
            // null when only some are. With no visible rows it shows false. The built-in rows,
            // whose boxes are disabled, do not keep it from showing true.
            if (UserModels.Where(x => x.EditedType != EditType.Remove).All(x => !x.IsSelect))
            {
                AreAllItemsSelected = false;
            }
            else
            {
                AreAllItemsSelected = allSelected ? true : null;
            }
        }
        private void InitCommand()
        {
            // Builds the commands that are written by hand. Methods marked with [RelayCommand] get
            // generated commands instead. Init calls this, so running Init again replaces these
            // four instances.
            PageChangeCommand = new RelayCommand(PageChangedExecute);
            AddLineBtnCommand = new RelayCommand(AddLineBtnExecute);
            SearchCommand = new RelayCommand(SearchExecute);
            CellEditEndingCommand = new RelayCommand<DataGridCellEditEndingEventArgs>(CellEditEndingExecute);
        }
        /// <summary>
        /// 数据网格列数据初始化
        /// </summary>
        public void InitDataGridColumns()
        {
            // Clearing first keeps a repeated call from adding a second set of columns. The
            // headers are localized strings, and CellEditEndingExecute compares against the same
            // keys, so a header key changed here must also change there.
            DataGridColumns.Clear();
            Style style = new Style(typeof(TextBlock));
            style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            Style cellStyle = new Style(typeof(DataGridCell));
            cellStyle.Setters.Add(new Setter(UIElement.IsEnabledProperty, new Binding(nameof(UserModel.IsDefult))));//cell禁用
            // The header of this column is the check box from CreateHeaderCheckBox. The cell boxes
            // bind IsSelect and are disabled where IsDefult is false, which UserCloneToUserModel
            // sets for ID 1 and 2.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = CreateHeaderCheckBox(),
                CellTemplate = TemplatesProvider.Instance.CreateCellTemplateCheckBox(nameof(UserModel.IsSelect), nameof(UserModel.IsDefult)),
                CellEditingTemplate = TemplatesProvider.Instance.CreateCellingTemplateCheckBox(nameof(UserModel.IsSelect), nameof(UserModel.IsDefult)),
            });
            DataGridColumns.Add(new MaterialDesignThemes.Wpf.DataGridTextColumn()
            {
                IsReadOnly = true,
                Header = LanguageManager[nameof(User.ID)],
                Width = 80,
                MaxWidth = 80,
                MinWidth = 80,
                Binding = new Binding(nameof(User.ID)),
                ElementStyle = style
            });
            // IsReadOnly is bound to UserNameEditable. UserCloneToUserModel sets that to true only
            // for ID 1 and 2, so those display names are locked in the editor.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["UserName"],//用户名
                Width = 100,
                CellTemplate = CreateCellTemplate(nameof(UserModel.DisplayNameModel)),
                CellEditingTemplate = CreateEditingTemplate(nameof(UserModel.DisplayNameModel), nameof(UserModel.UserNameEditable))
            });

            // IsReadOnly is bound to IsNameEditable. New rows set it to false, so their login is
            // editable. After a save, ReadCurrentPageUserData sets it to true on every row on the
            // page.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["LoginAccount"],//登录账号
                Width = 100,
                CellTemplate = CreateCellTemplate(nameof(UserModel.NameModel)),
                CellEditingTemplate = CreateEditingTemplate(nameof(UserModel.NameModel), nameof(UserModel.IsNameEditable))
            });
            var textColumnStyle = Application.Current.Resources["MaterialDesignDataGridTextColumnStyle"] as Style;

            // The password is shown masked, and the edit is written to PasswordModel when the cell
            // loses focus. On rows that are already stored, PasswordModel starts out as the stored
            // value.
            var passwordColumn = new XvisualControls.Controls.DataGridPasswordColumn
            {
                Header = LanguageManager["Password"],
                Width = 90,
                Binding = new Binding(nameof(UserModel.PasswordModel)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus },
                MaskChar = '*',
                MaskLength = 8,
                ShowPlainText = false,
                CellStyle = textColumnStyle
            };
            DataGridColumns.Add(passwordColumn);
            // Only a display template is given, so the box is toggled in place. Changes arrive
            // through OnItemEnablePropertyChanged, not through CellEditEndingExecute.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["EnabledStatus"],//启用状态
                Width = 80,
                CellTemplate = TemplatesProvider.Instance.CreateCellTemplateCheckBoxColumn(nameof(UserModel.EnabledModel), nameof(UserModel.IsDefult))
            });
            // Roles are shown as text through RoleSelectItemsToStringConverter. The editor is a
            // CheckComboBox listing AllRoleName, and ticking or clearing a name changes the row's
            // RolesStrItems.
            DataGridColumns.Add(new DataGridTemplateColumn//权限区域使用combox
            {
                Header = LanguageManager["Permissions"],
                Width = 200,
                CellTemplate = CreateCellTemplateComboxColumn(nameof(UserModel.RolesStrItems), nameof(UserModel.IsDefult)),
                CellEditingTemplate = CreateEditingTemplateComboxColumn("AllRoleName", nameof(UserModel.RolesStrItems), nameof(UserModel.IsDefult))
            });
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["Description"],
                Width = 160,
                CellTemplate = CreateCellTemplate(nameof(UserModel.DescrModel)),
                CellEditingTemplate = TemplatesProvider.Instance.CreateEditingTemplateDescrTextBox(nameof(UserModel.DescrModel), nameof(UserModel.IsDefult)),
            });
        }
        private void InitUserData()
        {
            // Blocks on the asynchronous load. PageSize and AllRoles must already be set, because
            // the page size limits the first page and role names are looked up in AllRoles. With
            // 23 users and a page size of 10, the first 10 users become rows.
            UserList = UserService.LoadAllAsync().GetAwaiter().GetResult();
            UserAll = new ObservableCollection<User>(UserList);
            //处理页面数据,首次只读取PageSize数量的用户记录
            int count = UserAll.Count > PageSize ? PageSize : UserAll.Count;
            for (int i = 0; i < count; i++)
            {
                UserModels.Add(UserCloneToUserModel(UserAll[i]));
            }
            userModelsCloneList.Clear();
            userModelsCloneList = new List<UserModel>(UserModels);
            UserList.Clear();
        }
        /// <summary>
        /// 初始化页面控制参数
        /// </summary>
        private void InitPagesParameter()
        {
            PageSizeOptions.Clear();
            PageSizeOptions.Add("5条/页");
            PageSizeOptions.Add("10条/页");
            PageSizeOptions.Add("20条/页");
            PageSizeOptions.Add("All");
            //计算总页数
            if (UserAll.Count > PageSize)
            {
                if (UserAll.Count % PageSize == 0)
                {
                    TotalPages = UserAll.Count / PageSize;
                }
                else
                {
                    TotalPages = UserAll.Count / PageSize + 1;
                }
            }
            else
            {
                TotalPages = 1;
            }
            CurrentPage = 1;
            Watermark = LanguageManager["EnterUsernameOrLoginAccounttName"];
        }
        /// <summary>
        /// 加载权限数据
        /// </summary>
        private void InitRolesAll()
        {
            AllRoles.Clear();
            AllRoleName.Clear();
            // Blocks on the role load. A role joins AllRoles and AllRoleName only if it is enabled
            // and not named "Guest". A user's role IDs outside AllRoles are not shown by
            // UserCloneToUserModel, and so they are not written back by UserModelCloneToUser.
            RoleList = RoleService.LoadAllAsync().GetAwaiter().GetResult();
            GuestRole = RoleList.FindFirst(s => { return s.Name.Equals("Guest"); });

            for (int i = 0; i < RoleList.Count; i++)
            {
                if (RoleList[i].Enabled && !RoleList[i].Name.Equals("Guest"))
                {
                    AllRoles.Add(RoleList[i]);
                    AllRoleName.Add(RoleList[i].Name);
                }
            }
        }
        private async void InitRolesAllAsync()
        {
            AllRoles.Clear();
            var roleList = await RoleService.LoadAllAsync();
            foreach (var item in roleList)
            {
                AllRoles.Add(item);
            }
        }
        #endregion
        #region 生成DataTemplate
        /// <summary>
        /// 创建标题行的checkbox
        /// </summary>
        /// <returns></returns>
        private FrameworkElement CreateHeaderCheckBox()
        {
            CheckBox checkBox = new CheckBox()
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The header is not part of any row, so the binding's source is this view model. The
            // command runs after the click has toggled IsChecked and the binding has pushed the
            // new value.
            checkBox.SetBinding(CheckBox.IsCheckedProperty,
                new Binding(nameof(AreAllItemsSelected))
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });
            checkBox.SetValue(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, SelectItemAllCheckCommand);
            return checkBox;
        }
        /// <summary>
        /// 用户名单元格模版
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private DataTemplate CreateCellTemplate(string propertyName)
        {
            // A plain TextBlock showing the bound property, used while the cell is not being
            // edited.
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            textBlockFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            var textColumnStyle = Application.Current.Resources["MaterialDesignDataGridTextColumnStyle"] as Style;
            textBlockFactory.SetValue(FrameworkElement.StyleProperty, textColumnStyle);
            template.VisualTree = textBlockFactory;
            return template;
        }
        /// <summary>
        /// 用户名单元格编辑模版
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="isReadOnlyProperty"></param>
        /// <returns></returns>
        private DataTemplate CreateEditingTemplate(string propertyName, string isReadOnlyProperty)
        {
            // A TextBox that writes to the model when it loses focus, which fires the
            // property-change validation. Its IsReadOnly follows the named row property, so true
            // locks the field.
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory textBoxFactory = new FrameworkElementFactory(typeof(TextBox));
            textBoxFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            textBoxFactory.SetBinding(TextBox.TextProperty, new Binding(propertyName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            textBoxFactory.SetBinding(TextBox.IsReadOnlyProperty, new Binding(isReadOnlyProperty));
            var textBoxStyle = Application.Current.Resources["MaterialDesignTextBox"] as Style;
            textBoxFactory.SetValue(FrameworkElement.StyleProperty, textBoxStyle);
            template.VisualTree = textBoxFactory;
            return template;
        }

        private DataTemplate CreateCellTemplateComboxColumn(string propertyName, string enablePropertyName)
        {
            // The row's role names are joined into one text by RoleSelectItemsToStringConverter.
            // The text is disabled where the enable property is false.
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName)
            {
                Converter = new RoleSelectItemsToStringConverter(),
            });
            textBlockFactory.SetBinding(UIElement.IsEnabledProperty, new Binding(enablePropertyName));//禁用该单元格
            textBlockFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);//设置对齐方式
            template.VisualTree = textBlockFactory;
            return template;
        }
        private DataTemplate CreateEditingTemplateComboxColumn(string ItemSourceName, string SelectItemNames, string enablePropertyName)
        {
            // The item list binds to the named view-model collection with this view model as the
            // source, so every row offers the same role names. The checked names are bound to the
            // row's own collection.
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory comboBoxFactory = new FrameworkElementFactory(typeof(Xceed.Wpf.Toolkit.CheckComboBox));

            comboBoxFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            comboBoxFactory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(ItemSourceName)
            {
                Source = this,
                Mode = BindingMode.TwoWay

            });
            comboBoxFactory.SetBinding(Xceed.Wpf.Toolkit.Primitives.Selector.SelectedItemsOverrideProperty, new Binding(SelectItemNames));
            comboBoxFactory.SetBinding(UIElement.IsEnabledProperty, new Binding(enablePropertyName));//禁用该单元格
            template.VisualTree = comboBoxFactory;
            return template;
        }
        //管理员帐户和来宾帐户需要单独处理
        #endregion
        #region 页面操作
        /// <summary>
        /// 页码改变时执行方法
        /// </summary>
        private void PageChangedExecute()
        {
            // CurrentPage and PageSize are already set when this runs. For example, page 3 with a
            // page size of 10 and 23 users gives a start of 20, 3 remaining, and 3 rows. A start
            // beyond the end leaves the page empty. The search branch does not refresh
            // userModelsCloneList.
            if (!SearchFlag)
            {
                UserModels.Clear();
                int startIndex = (CurrentPage - 1) * PageSize;
                int remaining = UserAll.Count - startIndex;
                int count = remaining > PageSize ? PageSize : remaining;
                for (int i = 0; i < count; i++)
                {
                    UserModels.Add(UserCloneToUserModel(UserAll[startIndex + i]));
                }
                userModelsCloneList.Clear();
                userModelsCloneList = new List<UserModel>(UserModels);
                TotalItems = UserAll.Count;
            }
            else
            {
                UserModels.Clear();
                int startIndex = (CurrentPage - 1) * PageSize;
                int remaining = SearchAllUsers.Count - startIndex;
                int count = remaining > PageSize ? PageSize : remaining;
                for (int i = 0; i < count; i++)
                {
                    UserModels.Add(UserCloneToUserModel(SearchAllUsers[startIndex + i]));
                }
                TotalItems = SearchAllUsers.Count;
            }
            //清空临时更改列表
            UsersAdd.Clear();
            UsersRemove.Clear();
            UsersEdit.Clear();
            RemoveUserModels.Clear();

            // Adding rows ran validation, which set HasUpdate to true, so it is set back to false
            // for a freshly loaded page.
            HasUpdate = false;
        }

        /// <summary>
        /// 新增按钮事件
        /// </summary>
        private void AddLineBtnExecute()
        {
            // New IDs start at 100 and go one above the page's largest ID. For example, page IDs
            // 1, 2 and 5 with a stored maximum of 40 give Math.Max(100, 41) = 100, and the next
            // new row gets 101. Because the row is AddNew, UserModelCloneToUser sends ID 0
            // instead.
            var maxModel = UserModels.Count > 0 ? UserModels.Aggregate((s1, s2) => s1.ID > s2.ID ? s1 : s2) : null;
            UserModels.Add(new UserModel
            {
                // One above the stored users' IDs too, so a new row shares no stored user's ID.
                ID = Math.Max(maxModel == null || maxModel.ID < 100 ? 100 : maxModel.ID + 1, UserAll.Count > 0 ? UserAll.Max(x => x.ID) + 1 : 0),
                isAddNew = true,
                EditedType = EditType.AddNew,
                IsNameEditable = false,
            });
        }
        /// <summary>
        /// 删除按钮事件
        /// </summary>
        [RelayCommand(CanExecute = nameof(AnyItemsSelected))]
        private void DelLineBtn()
        {
            // Runs only after the user confirms. The loop goes backwards, so RemoveAt does not
            // shift rows that have not been visited yet. Rows with ID 1 or 2, unselected rows and
            // rows already marked Remove are skipped.
            if (DialogHelper.ShowConfrim(LanguageManager["IsDeleteData"], LanguageManager["Message"], LanguageManager["Confirm"], LanguageManager["Cancel"]))
            {
                for (int i = UserModels.Count - 1; i >= 0; i--)
                {
                    if (UserModels[i].IsSelect && UserModels[i].ID != 1 && UserModels[i].ID != 2 && UserModels[i].EditedType != EditType.Remove)//ID为1的不能删除
                    {
                        //新建的行直接删掉
                        if (UserModels[i].EditedType == EditType.AddNew)
                        {
                            UserModels.RemoveAt(i);
                        }
                        else
                        {
                            // A stored row stays visible but disabled until the save.
                            // RemoveUserModels keeps it so JudgeUserDataUnchanged can build
                            // UsersRemove from it.
                            UserModels[i].RowEnable = false;
                            UserModels[i].IsDelete = true;
                            UserModels[i].EditedType = EditType.Remove;
                            RemoveUserModels.Add((UserModels[i]));
                            HasUpdate = true;
                        }
                    }
                }
                // Rows marked Remove no longer count, so removing the only row with errors can
                // enable the upload again. Those rows keep IsSelect true, which is why
                // AnyItemsSelected is reset directly.
                HasErrors = UserModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                AnyItemsSelected = false;
            }
        }
        /// <summary>
        /// 提交数据保存数据到数据库
        /// </summary>
        private bool CanUpload => !HasErrors && HasUpdate;
        [RelayCommand(CanExecute = nameof(CanUpload))]
        private void UploadBtn()
        {
            // Passing false makes SubmitUserData save at once instead of only reporting.
            SubmitUserData(false);
        }
        /// <summary>
        /// 搜索按钮事件
        /// </summary>
        private void SearchExecute()
        {
            // Yes saves unless rows have errors, in which case the search stops. No discards the
            // pending lists. Cancel stops the search. The save blocks on SubmitPage, and
            // ReadCurrentPageUserData runs before the lists are cleared because it reads UsersAdd
            // and UsersRemove.
            if (!JudgeUserDataUnchanged())
            {
                bool? answer = DialogHelper.ShowYesNoCancel(LanguageManager["UserDataNoSave"], LanguageManager["Message"]);//是否保存更改
                if (answer == true)
                {
                    if (JudgeUserModelHasError())
                    {
                        return;
                    }
                    SubmitPage(UsersAdd, UsersRemove, UsersEdit).GetAwaiter().GetResult();
                    ReadCurrentPageUserData();
                    //重新读取当前页供
                    foreach (var item in UserModels)
                    {
                        item.EditedType = EditType.NoChange;
                    }
                    UsersAdd.Clear();
                    UsersRemove.Clear();
                    UsersEdit.Clear();
                    RemoveUserModels.Clear();

                    HasUpdate = false;
                    UpdateIsModified(false);
                }
                else
                    if (answer == false)
                {
                    //不保存,清除记录的更改
                    UsersAdd.Clear();
                    UsersRemove.Clear();
                    UsersEdit.Clear();
                    RemoveUserModels.Clear();

                    HasUpdate = false;
                    UpdateIsModified(false);
                }
                else
                {
                    return;
                }
            }
            // Empty or whitespace text ends the search. Paging is rebuilt over UserAll and the
            // view goes back to page 1.
            if (string.IsNullOrEmpty(SearchText) || string.IsNullOrWhiteSpace(SearchText))
            {
                SearchFlag = false;
                TotalItems = UserAll.Count();
                if (UserAll.Count > PageSize)
                {
                    if (UserAll.Count % PageSize == 0)
                    {
                        TotalPages = UserAll.Count / PageSize;
                    }
                    else
                    {
                        TotalPages = UserAll.Count / PageSize + 1;
                    }
                }
                else
                {
                    TotalPages = 1;
                }
                CurrentPage = 1;
                PageChangedExecute();
                HasUpdate = false;
                UpdateIsModified(false);
            }
            else
            {
                if (IsRecover)
                {
                    userModelsCloneList = new List<UserModel>(UserModels);
                }

                var allUsersList = new List<User>(UserAll);
                List<int> roleIds = new();
                // Numeric text is also taken as a role ID. If a role with that ID is in AllRoles,
                // users holding it match as well. For example, "3" matches users whose ID contains
                // "3", such as 3, 13 or 30, plus holders of role 3.
                if (int.TryParse(SearchText, out var searchId))
                {
                    for (int i = 0; i < AllRoles.Count; i++)
                    {
                        if (AllRoles[i].ID == searchId)
                        {
                            roleIds.Add(searchId);
                        }
                    }
                }
                // Name and DisplayName match as substrings ignoring case. Descr uses Contains with
                // its default ordinal comparison, so its case must match. The search runs over the
                // stored values in UserAll, not over unsaved edits on the grid.
                var searchUsersList = allUsersList.Where(s => { return (s.Name?.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0
                    || s.ID.ToString()?.Contains(SearchText) == true || s.Descr?.Contains(SearchText) == true || s.DisplayName?.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0 || s.Roles.Where(x => roleIds.Contains(x)).ToList().Count>0); });
                if (searchUsersList.Count() > 0)
                {
                    SearchFlag = true;
                    SearchAllUsers.Clear();
                    SearchAllUsers = new List<User>(searchUsersList);
                    TotalItems = SearchAllUsers.Count;
                    if (SearchAllUsers.Count > PageSize)
                    {
                        if (SearchAllUsers.Count % PageSize == 0)
                        {
                            TotalPages = SearchAllUsers.Count / PageSize;
                        }
                        else
                        {
                            TotalPages = SearchAllUsers.Count / PageSize + 1;
                        }
                    }
                    else
                    {
                        TotalPages = 1;
                    }
                    CurrentPage = 1;
                    PageChangedExecute();
                    IsRecover = false;
                    HasUpdate = false;
                    UpdateIsModified(false);
                }
                else
                {
                    SearchFlag = true;
                    UserModels.Clear();
                    // When nothing matches, the grid is emptied and the counters report no items
                    // on 1 page.
                    TotalItems = 0;
                    TotalPages = 1;
                    CurrentPage = 1;
                    IsRecover = false;
                }
                allUsersList.Clear();
            }
        }

        /// <summary>
        /// The save it awaits completes at once, so it runs synchronously. It returns true when it
        /// is fine to leave the current page, and false when the user cancelled or the data has
        /// errors.
        /// </summary>
        private async Task<bool> ConfirmProceedWithUnsavedChangesAsync()
        {
            bool canProceed = true;
            // Yes with errors returns false, and Yes otherwise saves, rereads the page and returns
            // true. No discards the pending lists and returns true. Cancel keeps the tab marked as
            // modified and returns false.
            if (!JudgeUserDataUnchanged())
            {
                bool? answer = DialogHelper.ShowYesNoCancel(LanguageManager["UserDataNoSave"], LanguageManager["Message"]);//是否保存更改
                if (answer == true)
                {
                    if (JudgeUserModelHasError())
                    {
                        canProceed = false;
                        return canProceed;
                    }
                    await SubmitPage(UsersAdd, UsersRemove, UsersEdit);
                    ReadCurrentPageUserData();
                    UsersAdd.Clear();
                    UsersRemove.Clear();
                    UsersEdit.Clear();
                    RemoveUserModels.Clear();

                    UpdateIsModified(false);
                    canProceed = true;
                    return canProceed;
                }
                else if (answer == false)
                {
                    UsersAdd.Clear();
                    UsersRemove.Clear();
                    UsersEdit.Clear();
                    RemoveUserModels.Clear();

                    UpdateIsModified(false);
                    canProceed = true;
                    HasUpdate = false;
                    return canProceed;
                }
                else
                {
                    UpdateIsModified(true); 
                    canProceed = false;
                    return canProceed;  //取消大back
                }
            }
            return canProceed;
        }

        /// <summary>
        /// 选项卡在执行关闭操作时执行的方法
        /// </summary>
        /// <returns></returns>
        public (bool, string) CanClose()
        {
            // Blocks until the prompt and any save have finished. The message part of the result
            // is always empty.
            return (ConfirmProceedWithUnsavedChangesAsync().GetAwaiter().GetResult(), string.Empty);
        }

        /// <summary>
        /// 页面对象被Dispose时执行的方法
        /// </summary>
        public void Dispose()
        {
            // Stops MessageRole deliveries to this instance. Otherwise the messenger would keep
            // calling UpdateDataGridFromRoles.
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
        /// <summary>
        /// 正在编辑或密码需要编辑时触发
        /// </summary>
        /// <param name="args"></param>
        private void CellEditEndingExecute(DataGridCellEditEndingEventArgs args)
        {
            // Only committed edits are handled. Each column check returns early when the committed
            // value equals the stored or current one. An edit that gets past every check marks a
            // NoChange row as Edited and marks the tab modified. Columns are recognised by
            // comparing the header with localized strings.
            if (args.EditAction == DataGridEditAction.Commit)
            {
                var editedItem = args.Row.Item as UserModel;
                if (args.Column is System.Windows.Controls.DataGridCheckBoxColumn checkBoxColumn) //启用列
                {
                    if (checkBoxColumn.Header.Equals(LanguageManager["EnabledStatus"]))
                    {
                        if (editedItem.EditedType == EditType.NoChange)
                        {
                            editedItem.EditedType = EditType.Edited;
                            HasUpdate = true;
                        }
                    }
                    return;
                }
                // The selection column has a CheckBox as its header, and ticking a row there is
                // not a data change.
                if (args.Column.Header is CheckBox)
                {
                    return;
                }
                if (args.Column.Header == null)
                {
                    return;
                }
                if (args.Column.Header?.Equals(LanguageManager["UserName"]) == true)
                {
                    if (TemplatesProvider.Instance.FindVisualChild<TextBox>(args.EditingElement) is TextBox textBox)
                    {
                        // The stored user is looked up by ID. New rows have no stored match, so
                        // they fall through and mark the tab as modified.
                        var originalUser = UserAll.FirstOrDefault(s => s.ID == editedItem.ID);
                        if (originalUser != null && textBox.Text.Equals(originalUser.DisplayName))
                        {
                            return;
                        }
                    }
                }
                if (args.Column.Header?.Equals(LanguageManager["LoginAccount"]) == true)
                {
                    if (TemplatesProvider.Instance.FindVisualChild<TextBox>(args.EditingElement) is TextBox textBox)
                    {
                        // The box text is compared with the row's current NameModel.
                        if (textBox.Text.Equals(editedItem.NameModel))
                        {
                            return;
                        }
                    }
                }
                if (args.Column.Header?.Equals(LanguageManager["Password"]) == true)
                {
                    if (args.EditingElement is TextBox textBox)
                    {
                        //判断是否修改了密码，密码修改后需要密码强度预估
                        var originalUser = UserAll.FirstOrDefault(s => s.Name.Equals(editedItem.NameModel));
                        if(originalUser!= null)
                        {
                            if (!originalUser.Password.Equals(editedItem.PasswordModel))
                            {
                                if (editedItem.EditedType == EditType.NoChange)
                                {
                                    editedItem.EditedType = EditType.Edited;
                                    HasUpdate = true;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                        //不能为空
                        if (string.IsNullOrEmpty(textBox.Text))
                        {
                            return;
                        }

                    }
                }
                if (args.Column.Header?.Equals(LanguageManager["Permissions"]) == true)
                {
                    if (TemplatesProvider.Instance.FindVisualChild<Xceed.Wpf.Toolkit.CheckComboBox>(args.EditingElement) is Xceed.Wpf.Toolkit.CheckComboBox combox)
                    {
                        // Selected names are turned into IDs through AllRoles, in selection order.
                        // SequenceEqual is sensitive to order, so stored roles [3, 1] against a
                        // selection that maps to [1, 3] count as a change.
                        List<int> roleIds = new List<int>();
                        foreach (var item in editedItem.RolesStrItems)
                        {
                            var currentRole = AllRoles.FirstOrDefault(s => s.Name.Equals(item));//根据选中的角色名称查找对应的角色
                            if (currentRole != null)
                            {
                                roleIds.Add(currentRole.ID);
                            }
                        }
                        var originalUser = UserAll.FirstOrDefault(s => s.ID == editedItem.ID);
                        if (originalUser != null)
                        {
                            // A stored user who holds only the Guest role and whose selection is
                            // empty is treated as unchanged, since an empty selection is saved as
                            // Guest. Without this, reopening the role box on a Guest user would
                            // mark the row as edited.
                            if (roleIds.Count == 0 && originalUser.Roles.Count == 1 && originalUser.Roles[0] == GuestRole?.ID)
                            {
                                return;
                            }
                            if (originalUser.Roles.SequenceEqual(roleIds))
                            {
                                return;
                            }
                        }
                    }
                }
                if (args.Column.Header?.Equals(LanguageManager["Description"]) == true)
                {
                    if (TemplatesProvider.Instance.FindVisualChild<TextBox>(args.EditingElement) is TextBox textBox)
                    {
                        // A null description edited to an empty box counts as unchanged, as does
                        // text equal to the current DescrModel.
                        if (editedItem.DescrModel == null && textBox.Text.Equals(String.Empty))
                        {
                            return;
                        }
                        else if (textBox.Text.Equals(editedItem.DescrModel))
                        {
                            return;
                        }
                    }
                }
                // The ID column is read-only, so a commit on it never counts as an edit.
                if (args.Column.Header?.Equals(LanguageManager["ID"]) == true)
                {
                    return;
                }
                if (editedItem.EditedType == EditType.NoChange)
                {
                    editedItem.EditedType = EditType.Edited;
                    HasUpdate = true;
                }
                UpdateIsModified(true);
            }
        }
        /// <summary>
        /// 保存用户数据
        /// </summary>
        /// <param name="prompt">询问是否保存</param>
        /// <returns>是否有要保存的数据</returns>
        public bool SubmitUserData(bool prompt = true)
        {
            // Returns false without saving when rows have errors. Returns true when there is
            // nothing to save. With prompt left true and changes present, it returns false and
            // saves nothing.
            if (JudgeUserModelHasError())
            {
                DialogHelper.ShowInfo(LanguageManager["IncompleteUserInfor"], LanguageManager["Message"], LanguageManager["Confirm"]);
                return false;
            }
            bool unchanged = JudgeUserDataUnchanged();
            if (unchanged) return unchanged;
            if (!prompt)
            {
                // UsersAdd, UsersRemove and UsersEdit were just rebuilt by JudgeUserDataUnchanged, so
                // they match the current rows.
                SubmitPage(UsersAdd, UsersRemove, UsersEdit).GetAwaiter().GetResult();
                // Must run before the lists are cleared, because it reads UsersAdd and UsersRemove
                // to decide how much to reload.
                ReadCurrentPageUserData();
                //重新读取当前页供
                foreach (var item in UserModels)
                {
                    item.EditedType = EditType.NoChange;
                }
                UsersAdd.Clear();
                UsersRemove.Clear();
                UsersEdit.Clear();
                RemoveUserModels.Clear();
                HasUpdate = false;
            }
            return unchanged;
        }
        /// <summary>
        /// 保存修改项的数据到数据库
        /// </summary>
        /// <param name="add">新增数据</param>
        /// <param name="remove">删除数据</param>
        /// <param name="update">更新数据</param>
        private async Task SubmitPage(List<User> add, List<User> remove, List<User> update)
        {
            // The three lists go to the store in a single call, and afterwards the tab's modified
            // marker is cleared.
            await UserService.SubmitPageAsync(add, remove, update);
            UpdateIsModified(false);
        }
        /// <summary>
        /// 将修改直接的数据从数据库中重新读取
        /// </summary>
        private void ReadCurrentPageUserData()
        {
            // After adds or removals, all users are reloaded. With removals, the current page is
            // rebuilt at the same page number, so later rows move up into it. Without adds or
            // removals, the stored fields are copied into the existing UserAll objects by ID, and
            // the rows on the grid are left as they are.
            if (UsersAdd.Count > 0 || UsersRemove.Count > 0)
            {
                UserList = UserService.LoadAllAsync().GetAwaiter().GetResult();
                UserAll = new ObservableCollection<User>(UserList);
                if (UsersRemove.Count > 0)
                {
                    UserModels.Clear();
                    int startIndex = (CurrentPage - 1) * PageSize;
                    int remaining = UserAll.Count - startIndex;
                    int count = remaining > PageSize ? PageSize : remaining;
                    for (int i = 0; i < count; i++)
                    {
                        UserModels.Add(UserCloneToUserModel(UserAll[startIndex + i]));
                    }
                    userModelsCloneList.Clear();
                    userModelsCloneList = new List<UserModel>(UserModels);
                    TotalItems = UserAll.Count;

                    AreAllItemsSelected = false;
                }
                if (UsersAdd.Count > 0)
                {
                    foreach (var addItem in UsersAdd)
                    {
                        // A stored user is matched to a new row by exact, case-sensitive login
                        // name, and the row's temporary ID of 100 or more is replaced with the
                        // stored ID.
                        var storedUser = UserAll.FirstOrDefault(s => { return s.Name.Equals(addItem.Name); });//根据新增加的条目查找数据库中新增的行的主键
                        if (storedUser != null)
                        {
                            var addedRow = UserModels.FirstOrDefault(s => { return s.NameModel.Equals(addItem.Name); });//查找当前页面中相同帐户的条目更新主键
                            if (addedRow != null)
                            {
                                addedRow.ID = storedUser.ID;
                            }
                        }
                    }
                }
            }
            else
            {
                UserList = UserService.LoadAllAsync().GetAwaiter().GetResult();
                foreach (var item in UserList)
                {
                    var originalUser = UserAll.FirstOrDefault(s => { return s.ID == item.ID; });
                    if (originalUser != null)
                    {
                        originalUser.Enabled = item.Enabled;
                        originalUser.Name = item.Name;
                        originalUser.DisplayName = item.DisplayName;
                        originalUser.Roles = item.Roles;
                        originalUser.Descr = item.Descr;
                        originalUser.Password = item.Password;
                    }
                }
                UserList.Clear();
            }
            // Every row on the page ends as NoChange with its login locked. AnyItemsSelected is
            // only ever cleared here, never set to true.
            bool anySelected = false;
            foreach (var item in UserModels)
            {
                item.IsNameEditable = true;
                if (item.IsSelect)
                {
                    anySelected = true;
                }
                item.EditedType = EditType.NoChange;
            }
            if (!anySelected)
            {
                AnyItemsSelected = false;
            }
        }
        #endregion
        #region 公共方法
        /// <summary>
        /// 初始化
        /// </summary>
        [Loading(10000, 500)]
        public void Init()
        {
            // The order matters. PageSize must be 10 before users load, and on this first
            // assignment the setter records 10 as the old size. Roles must load before users so
            // role IDs can map to names. Users must load before paging, because the page count
            // uses UserAll.Count.
            AnyItemsSelected = false;
            InitCommand();
            PageSize = 10;
            InitRolesAll();
            InitUserData();
            InitPagesParameter();
            IsInit = true;
            TotalItems = UserAll.Count;
            HasUpdate = false;
        }
        /// <summary>
        /// 当页面被关闭时执行的方法
        /// </summary>
        public void CloseClean()
        {
            // Ends the MessageRole registration and empties the collections. UserModels.Clear
            // raises a Reset, so the per-row removal branch in CollectionChanged does not run.
            Dispose();
            UserModels.Clear();
            AllRoles.Clear();
            UserAll.Clear();
            IsInit = false;
        }

        public void UpdateRoles(List<Role> roles)
        {

        }
        /// <summary>
        /// 选项卡是否被修改
        /// </summary>
        /// <param name="IsModified"></param>
        private void UpdateIsModified(bool IsModified)
        {
            // If no document has this ContentId, nothing changes.
            var view = _DockManager.Documents.FirstOrDefault(s => s.ContentId.Equals(ContentId));
            if (view != null)
            {
                view.SetIsModified_WPF(IsModified);
            }
        }

        #endregion
        #region 辅助方法
        /// <summary>
        /// 判断当前页数据是否有错误
        /// </summary>
        /// <returns></returns>
        private bool JudgeUserModelHasError()
        {
            // Returns the cached HasErrors flag. ValidCurrentPage and DelLineBtn keep it up to
            // date over the rows not marked Remove.
            return HasErrors;
        }
        /// <summary>
        /// 判断当前页数据是否有修改
        /// </summary>
        /// <returns></returns>
        private bool JudgeUserDataUnchanged()
        {
            // Apart from its result, this call rebuilds UsersEdit, UsersAdd and UsersRemove, which
            // callers then pass to SubmitPage. If no row is flagged it returns true straight away.
            // Otherwise it queries the stored page using the page number and size held before
            // their last change, then compares that page with every row, including rows marked
            // Remove.
            List<User> currentUsers = new List<User>();
            UsersEdit.Clear();
            UsersAdd.Clear();
            UsersRemove.Clear();
            foreach (var item in UserModels)
            {
                if (item.EditedType == EditType.Edited)
                {
                    UsersEdit.Add(UserModelCloneToUser(item));
                }
                else if (item.EditedType == EditType.AddNew)
                {
                    UsersAdd.Add(UserModelCloneToUser(item));
                }
                currentUsers.Add(UserModelCloneToUser(item));
            }
            foreach (UserModel item in RemoveUserModels)
            {
                if (item.EditedType == EditType.Remove)
                {
                    UsersRemove.Add(UserModelCloneToUser(item));
                }
            }
            if (UsersEdit.Count == 0 && UsersAdd.Count == 0 && UsersRemove.Count == 0)
            {
                return true;
            }
            //先获取未修改前的数据
            UserService.Query(_OldCurrentPage - 1, oldPageSize, null);
            //修改后与修改前的数据对比
            bool unchanged = UserService.CompareWithLastQuery(currentUsers);
            currentUsers.Clear();
            return unchanged;
        }
        /// <summary>
        /// 单个用户转换为UserModel数据结构
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private UserModel UserCloneToUserModel(User user)
        {
            // All fields are set before the row joins UserModels, so no change handler fires while
            // it is built. IsDefult is false and UserNameEditable is true only for ID 1 and 2.
            // Role IDs not in AllRoles are skipped, so Roles [3, 9] with only 3 in AllRoles gives
            // one name.
            UserModel model = new UserModel
            {
                ID = user.ID,
                EnabledModel = user.Enabled,
                DisplayNameModel = user.DisplayName,
                NameModel = user.Name,
                PasswordModel = user.Password,
                DescrModel = user.Descr
            };
            model.IsDefult = (user.ID == 1 || user.ID == 2) ? false : true;
            model.UserNameEditable = (user.ID == 1 || user.ID == 2) ? true : false;
            for (int i = 0; i < user.Roles.Count; i++)
            {
                var role = AllRoles.FirstOrDefault(x => x.ID == user.Roles[i]);
                if (role != null)
                {
                    model.RolesStrItems.Add(role.Name);
                }
            }
            return model;
        }
        private User UserModelCloneToUser(UserModel userModel)
        {
            // Added rows are sent with ID 0, and the stored ID is fetched back later by
            // ReadCurrentPageUserData. Each selected name maps to the first AllRoles entry with
            // that exact name. An empty selection stores only GuestRole's ID.
            User user = new User
            {
                ID = userModel.EditedType == EditType.AddNew ? 0 : userModel.ID,
                Enabled = userModel.EnabledModel,
                DisplayName = userModel.DisplayNameModel,
                Name = userModel.NameModel,
                Password = userModel.PasswordModel,
                Descr = userModel.DescrModel
            };
            if (userModel.RolesStrItems.Count > 0)
            {
                foreach (var item in userModel.RolesStrItems)
                {
                    for (int i = 0; i < AllRoles.Count; i++)
                    {
                        if (item.Equals(AllRoles[i].Name))
                        {
                            user.Roles.Add(AllRoles[i].ID);
                            break;
                        }
                    }
                }
            }
            else
            {
                user.Roles.Add(GuestRole.ID);
            }
            return user;
        }
        #endregion
    }
}
