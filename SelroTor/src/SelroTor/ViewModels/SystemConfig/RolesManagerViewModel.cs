/*
 * Loads every role from RoleService once, sorts the roles by ID and pages slices of that cache
 * into RoleModels, the rows of a DataGrid whose columns are built in code. Each row tracks its own
 * state through EditedType (NoChange, Edited, AddNew or Remove), which is set both by
 * property-change handlers attached to each row and by the grid's cell-edit-ending command. Before
 * a save, JudgeUserDataUnchanged rebuilds RolesAdd, RolesEdit and RolesRemove from the rows and
 * from RemoveRoleModels. JudgeRoleCited then drops deletions of roles that users still hold, the
 * three lists are submitted, messages are broadcast and the cache is reloaded. Paging, searching
 * and closing the tab each ask about unsaved changes first, and HasErrors and HasUpdate together
 * decide whether the upload command is enabled.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DryIoc;
using DryIoc.ImTools;
using IContainer = DryIoc.IContainer;
using Scada.Admin;
using Scada.Admin.Messages;
using Scada.Data.Entities;
using ScadaAdminPresentation.Extension;
using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.ViewModels.ManagerTree.Views;
using ScadaCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Extensions;
using XvisualCommon.Interfaces;
using XvisualCommon.Language;
using XvisualCommon.Services;
using XvisualControls;
using XvisualControls.Args;
using SelroTor.Converters;
using SelroTor.Messages;
using SelroTor.Models;
using SelroTor.Providers;
using SelroTor.Views.SystemConfig;

namespace SelroTor.ViewModels.SystemConfig
{
    /// <summary>
    /// 角色管理
    /// </summary>
    [RegisterAsService(Lifetime.Transient)]
    public partial class RolesManagerViewModel : ViewModelBase, IDisposable, XvisualCommon.Interfaces.ICloseGuard
    {
        private IContainer _container;

        /// <summary>
        /// Matched against each DockManager document's ContentId in UpdateIsModified to find the
        /// tab whose modified marker this view model sets.
        /// </summary>
        public string ContentId { get; set; }

        /// <summary>
        /// Used only by UpdateIsModified to reach the open documents.
        /// </summary>
        private DockManager _DockManager;

        /// <summary>
        /// Supplies the initial list of view nodes that the constructor copies into ViewNodes.
        /// </summary>
        private ViewManagerViewModel _ViewManagerViewModel;


        /// <summary>
        /// Set to true at the end of Init and back to false by CloseClean.
        /// </summary>
        public bool IsInit { get; set; }

        /// <summary>
        /// 角色权限表集合
        /// </summary>
        private List<SelroTor.Models.RoleModel> RoleModelsCloneList = new List<SelroTor.Models.RoleModel>();

        /// <summary>
        /// Loads all roles, submits the add, remove and update lists, and answers the Query and
        /// Compare calls used to detect unsaved changes.
        /// </summary>
        public XvisualCommon.Services.RoleService RoleService { get; set; }
        /// <summary>
        /// Used only by JudgeRoleCited, which asks it whether any user still references a role ID
        /// before that role is deleted.
        /// </summary>
        public XvisualCommon.Services.UserService UserService { get; set; }
        /// <summary>
        /// 当前修改的用户角色表
        /// </summary>
        private List<Scada.Data.Entities.Role> RolesEdit { get; set; } = new();

        /// <summary>
        /// 当前添加的用户角色表
        /// </summary>
        private List<Scada.Data.Entities.Role> RolesAdd { get; set; } = new();

        /// <summary>
        /// 当前删除的用户角色表
        /// </summary>
        private List<Scada.Data.Entities.Role> RolesRemove { get; set; } = new();

        /// <summary>
        /// 查询到的全部角色
        /// </summary>
        private List<Scada.Data.Entities.Role> SearchAllRoles { get; set; } = new();
        /// <summary>
        /// 角色待删除集合
        /// </summary>
        private List<SelroTor.Models.RoleModel> RemoveRoleModels { get; set; } = new();

        /// <summary>
        /// True while a search result set is active, even an empty one. PageChangedExecute reads it
        /// to decide whether to page over SearchAllRoles or over RolesAll. Only an empty search
        /// text sets it back to false.
        /// </summary>
        private bool SearchFlag = false;

        /// <summary>
        /// 语言文件
        /// </summary>
        private XvisualCommon.Language.ILanguageDictionary _LanguageManager;
        /// <summary>
        /// Holds the "SelroTor" section of the language manager. Headers, dialog texts and
        /// validation messages are looked up by key here. CellEditEndingExecute identifies columns
        /// by comparing headers against the same lookups.
        /// </summary>
        public XvisualCommon.Language.ILanguageDictionary LanguageManager
        {
            get => _LanguageManager;
            set => SetProperty(ref _LanguageManager, value);
        }

        /// <summary>
        /// 列集合
        /// </summary>
        private ObservableCollection<DataGridColumn> _DataGridColumns = new();
        /// <summary>
        /// Filled by InitDataGridColumns. The setter raises no change notification, so replacing
        /// the collection after the grid has bound would not reach the grid. The code clears and
        /// refills it instead.
        /// </summary>
        public ObservableCollection<DataGridColumn> DataGridColumns
        {
            get { return _DataGridColumns; }
            set { _DataGridColumns = value; }
        }

        /// <summary>
        /// 显示到界面的角色权限表Model
        /// </summary>
        private ObservableCollection<SelroTor.Models.RoleModel> _RoleModels = new ObservableCollection<SelroTor.Models.RoleModel>();
        /// <summary>
        /// The CollectionChanged handler is attached only to the instance created with this field.
        /// The class therefore clears and refills the collection and never assigns a new one, which
        /// keeps row handlers and validation working.
        /// </summary>
        public ObservableCollection<SelroTor.Models.RoleModel> RoleModels
        {
            get => _RoleModels;
            set => SetProperty(ref _RoleModels, value);
        }

        /// <summary>
        /// 全部角色集合
        /// </summary>
        private ObservableCollection<Scada.Data.Entities.Role> _RolesAll = new ObservableCollection<Scada.Data.Entities.Role>();
        /// <summary>
        /// Cache of every stored role, sorted by ID. It is the source for unfiltered paging, for
        /// duplicate-name checks against saved names, for new ID generation, and for deciding
        /// whether a cell edit changed a stored value.
        /// </summary>
        public ObservableCollection<Scada.Data.Entities.Role> RolesAll
        {
            get { return _RolesAll; }
            set { _RolesAll = value; }
        }

        private ObservableCollection<ScadaAdminPresentation.Models.ViewNode> _viewNodes = new ObservableCollection<ScadaAdminPresentation.Models.ViewNode>();
        /// <summary>
        /// View names offered in the default-page combobox. Stored roles keep a page as "/"
        /// followed by a view Id; RoleCloneToRoleModel and RoleModelCloneToRole translate between
        /// that form and the names here.
        /// </summary>
        public ObservableCollection<ScadaAdminPresentation.Models.ViewNode> ViewNodes
        {
            get { return _viewNodes; }
            set { _viewNodes = value; }
        }

        private bool? _AreAllItemsSelected = false;
        /// <summary>
        /// Three-state value bound two-way to the header checkbox. RefreshAllSelectedState sets it
        /// to false, true or null, and SelectItemAllCheck reads it after a click.
        /// </summary>
        public bool? AreAllItemsSelected
        {
            get => _AreAllItemsSelected;
            set => SetProperty(ref _AreAllItemsSelected, value);
        }

        /// <summary>
        /// 总页数
        /// </summary>
        private int _TotalPages;
        /// <summary>
        /// Computed as the ceiling of the item count divided by PageSize, with a minimum of 1. It
        /// is recomputed by InitPagesParameter and SearchExecute.
        /// </summary>
        public int TotalPages
        {
            get => _TotalPages;
            set => SetProperty(ref _TotalPages, value);
        }
        /// <summary>
        /// 总条数
        /// </summary>
        private int _TotalItems;
        /// <summary>
        /// Count of the set being paged: RolesAll normally, SearchAllRoles during a search, and 0
        /// for a search with no match.
        /// </summary>
        public int TotalItems
        {
            get => _TotalItems;
            set => SetProperty(ref _TotalItems, value);
        }

        /// <summary>
        /// 分页大小选项
        /// </summary>
        private ObservableCollection<string> _PageSizeOptions = new ObservableCollection<string>();
        /// <summary>
        /// Filled by InitPagesParameter with four display strings, the last being "All".
        /// </summary>
        public ObservableCollection<string> PageSizeOptions
        {
            get => _PageSizeOptions;
            set { _PageSizeOptions = value; }
        }

        /// <summary>
        /// Page size in effect before the most recent assignment. JudgeUserDataUnchanged passes it
        /// to RoleService.Query so that the comparison uses the page layout the edits were made on.
        /// </summary>
        private int OldPageSize;
        private int _PageSize;
        /// <summary>
        /// 每页大小
        /// </summary>
        public int PageSize
        {
            get => _PageSize;
            set
            {
                // The first assignment comes from Init while _PageSize is still 0, so OldPageSize
                // falls back to 10. Changing the size from 10 to 20 later records 10.
                OldPageSize = _PageSize > 0 ? _PageSize : 10;
                SetProperty(ref _PageSize, value);
            }
        }

        /// <summary>
        /// Page number in effect before the most recent assignment, passed to RoleService.Query
        /// together with OldPageSize.
        /// </summary>
        private int OldCurrentPage;
        private int _CurrentPage;
        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get => _CurrentPage;
            set
            {
                // It is recorded even when the value does not change. For example, moving from
                // page 3 to page 4 leaves 3 here, and setting 1 while already on page 1 leaves 1.
                // The very first assignment sees 0 and records 1.
                OldCurrentPage = _CurrentPage > 0 ? _CurrentPage : 1;
                SetProperty(ref _CurrentPage, value);
            }
        }

        /// <summary>
        /// Text typed into the search box. SearchExecute tests it against IDs, names, descriptions
        /// and view names.
        /// </summary>
        private string _SearchText;
        /// <summary>
        /// 查询字符
        /// </summary>
        public string SearchText
        {
            get => _SearchText;
            set => SetProperty(ref _SearchText, value);
        }

        /// <summary>
        /// Hint text for the search box, set from the "EnterRoleName" key in InitPagesParameter.
        /// </summary>
        private string _Watermark;
        public string Watermark
        {
            get => _Watermark;
            set => SetProperty(ref _Watermark, value);
        }

        public RelayCommand HeaderCheckCommand { get; set; }

        /// <summary>
        /// Created in InitCommand. It reloads RoleModels for the current CurrentPage through
        /// PageChangedExecute.
        /// </summary>
        public RelayCommand PageChangeCommand { get; set; }

        /// <summary>
        /// Created in InitCommand. It appends a blank AddNew row with a generated ID.
        /// </summary>
        public RelayCommand AddLineBtnCommand { get; set; }

        /// <summary>
        /// Created in InitCommand. It runs SearchExecute, which may first ask about unsaved
        /// changes.
        /// </summary>
        public RelayCommand SearchCommand { get; set; }

        /// <summary>
        /// Created in InitCommand. The grid passes its cell-edit-ending arguments here so a
        /// committed edit can be turned into an Edited state.
        /// </summary>
        public RelayCommand<DataGridCellEditEndingEventArgs> CellEditEndingCommand { get; set; }

        public RelayCommand TestBtnCommand { get; set; }

        /// <summary>
        /// While this is true, a search that reaches the filter step first snapshots the current
        /// rows into RoleModelsCloneList. Such a search then sets it to false.
        /// </summary>
        private bool IsRecover = true;

        /// <summary>
        /// The generated AnyItemsSelected property re-evaluates the delete command's CanExecute, so
        /// deleting is possible only while some non-removed row is selected.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(DelLineBtnCommand))]
        private bool _anyItemsSelected;

        /// <summary>
        /// The generated HasErrors property re-evaluates UploadBtnCommand. It is recomputed from
        /// the rows that are not marked Remove each time a name is validated or rows are deleted.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(UploadBtnCommand))]
        private bool hasErrors = false;

        /// <summary>
        /// 判断上传按钮是否启用
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(UploadBtnCommand))]
        private bool hasUpdate = false;

        // 构造函数
        public RolesManagerViewModel(IContainer container,
                                     XvisualCommon.Language.ILanguageManager languageManager,
                                     DockManager dockManager,
                                     UserService userService,
                                     RoleService roleService,
                                     ViewManagerViewModel viewManager)
        {
            _container = container;
            RoleService = roleService;
            UserService = userService;

            _ViewManagerViewModel = viewManager;
            // Copies the current view list into a new collection, so later
            // ViewsConfigChangedMessage updates change this copy and not the source list.
            ViewNodes = new ObservableCollection<ViewNode>(_ViewManagerViewModel.ViewList);

            // Must run before Init and InitDataGridColumns, because both look up texts through
            // LanguageManager.
            LanguageManager = languageManager["SelroTor"];
            _DockManager = dockManager;

            // The default WeakReferenceMessenger keeps only a weak reference to this recipient, so
            // view-list updates arrive without keeping the view model alive.
            WeakReferenceMessenger.Default.Register<ViewsConfigChangedMessage>(this, ViewsConfigChangedExecute);

            // 监听集合变化
            RoleModels.CollectionChanged -= CollectionChanged;
            // Removing the handler before adding it leaves exactly one subscription. It must be
            // attached before Init fills RoleModels so that each loaded row gets its handlers and
            // a first validation.
            RoleModels.CollectionChanged += CollectionChanged;
            // Sets a static text on the converter, so it applies to every place that converter is
            // used.
            PageSizeSelectStrToIntConverter.ItemAndPage = LanguageManager["ItemAndPage"];

            // Init loads the first page and the paging figures before the columns are built.
            // InitDataGridColumns then needs LanguageManager and the header checkbox command.
            Init();
            InitDataGridColumns();
            // Adding each loaded row runs ValidCurrentPage, which sets HasUpdate, so the flag is
            // cleared once construction has finished.
            HasUpdate = false;
        }

        /// <summary>
        /// 监听集合变化
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 处理新增项
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // Each new item is cast to INotifyPropertyChanged and then to RoleModel, so only
                // RoleModel instances can be placed in RoleModels.
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    if (item != null)
                    {
                        // Handlers are removed before they are added, so a row that is added again
                        // does not get duplicate listeners. PropertyChangedEventManager listens
                        // weakly and filters by property name, so each handler sees only
                        // NameModel, IsSelect or EnabledModel.
                        PropertyChangedEventManager.RemoveHandler(item, OnItemPropertyChanged, nameof(SelroTor.Models.RoleModel.NameModel));
                        PropertyChangedEventManager.RemoveHandler(item, OnItemIsSelectPropertyChanged, nameof(RoleModel.IsSelect));
                        PropertyChangedEventManager.RemoveHandler(item, OnItemEnablePropertyChanged, nameof(RoleModel.EnabledModel));
                        PropertyChangedEventManager.AddHandler(item, OnItemPropertyChanged, nameof(SelroTor.Models.RoleModel.NameModel));
                        PropertyChangedEventManager.AddHandler(item, OnItemIsSelectPropertyChanged, nameof(RoleModel.IsSelect));
                        PropertyChangedEventManager.AddHandler(item, OnItemEnablePropertyChanged, nameof(RoleModel.EnabledModel));
                    }
                    // Every added row is validated at once. A blank row from AddLineBtnExecute
                    // gets "RoleNameCantNull" immediately, and a loaded row whose name clashes is
                    // flagged. This also sets HasUpdate, which page loaders reset afterwards.
                    ValidCurrentPage((SelroTor.Models.RoleModel)item, nameof(SelroTor.Models.RoleModel.NameModel));
                }
            }
            // 处理移除项
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                // ObservableCollection.Clear raises a Reset whose OldItems is null. This branch
                // therefore runs only for single removals such as RemoveAt in DelLineBtn, not for
                // the Clear calls made when pages are reloaded.
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    if (item != null)
                    {
                        PropertyChangedEventManager.RemoveHandler(item, OnItemPropertyChanged, nameof(SelroTor.Models.RoleModel.NameModel));
                        PropertyChangedEventManager.RemoveHandler(item, OnItemIsSelectPropertyChanged, nameof(RoleModel.IsSelect));
                        PropertyChangedEventManager.RemoveHandler(item, OnItemEnablePropertyChanged, nameof(RoleModel.EnabledModel));
                    }
                }
            }
        }
        /// <summary>
        /// 列中属性变化
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Registered only for NameModel, so e.PropertyName is always NameModel here and
            // validation of the name follows.
            var item = sender as SelroTor.Models.RoleModel;
            if (item != null)
            {
                ValidCurrentPage(item, e.PropertyName);
            }
        }

        /// <summary>
        /// 选择状态变化
        /// </summary>
        private void OnItemIsSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change to a row's IsSelect recomputes AnyItemsSelected and the header checkbox
            // state.
            RefreshAllSelectedState();
        }

        private void OnItemEnablePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SelroTor.Models.RoleModel item = sender as SelroTor.Models.RoleModel;
            // Only a NoChange row becomes Edited. AddNew and Remove rows keep their state. Loaded
            // rows set EnabledModel in their initializer before the handler is attached, so
            // loading does not reach this code.
            if (item != null && item.EditedType == EditType.NoChange)
            {
                item.EditedType = EditType.Edited;
                UpdateIsModified(true);
            }
            // Set for every EnabledModel change, including rows that were already AddNew or
            // Edited.
            HasUpdate = true;
        }

        /// <summary>
        /// 列数据验证
        /// </summary>
        private void ValidCurrentPage(SelroTor.Models.RoleModel roleModel, string PropertyName)
        {
            // 验证属性
            if (PropertyName.Equals(nameof(SelroTor.Models.RoleModel.NameModel)))
            {
                // A blank or whitespace-only name is an error regardless of the other rows. The
                // method returns before the duplicate checks.
                if (string.IsNullOrWhiteSpace(roleModel.NameModel))
                {
                    roleModel.SetNameModelError(LanguageManager["RoleNameCantNull"]);
                    HasUpdate = true;
                    // Rows marked Remove are ignored, so a pending deletion can never block the
                    // upload.
                    HasErrors = RoleModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }

                // Names are compared trimmed and lower-cased, so " Admin" and "admin" clash.
                var normalizedName = roleModel.NameModel.Trim().ToLower();
                // Rows are matched by ID so that a row is not compared with itself. Each AddNew
                // row has a distinct generated ID for the same reason.
                var sameNamesInCur = RoleModels
                .Where(x => x.ID != roleModel.ID && x?.NameModel?.Trim()?.ToLower() == normalizedName);
                // This compares against the saved names of every stored role, including rows on
                // this page that are being renamed. For example, if roles 3 "A" and 4 "B" are
                // stored, renaming 3 to "B" clashes with the saved name of 4 even if 4 is also
                // being renamed.
                var sameNamesInAllPage = RolesAll
                .Where(x => x.ID != roleModel.ID)
                .Count(x => x?.Name?.Trim()?.ToLower() == normalizedName);

                // Every clashing row on the page is marked along with the edited row. When the
                // clash goes away, those other rows are validated again and lose their errors.
                if (sameNamesInCur.Count() + sameNamesInAllPage > 0)
                {
                    foreach (var item in sameNamesInCur)
                    {
                        item.SetNameModelError(LanguageManager["RoleNameAlreadyExists"]);
                    }
                    roleModel.SetNameModelError(LanguageManager["RoleNameAlreadyExists"]);
                    HasUpdate = true;
                    HasErrors = RoleModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                    return;
                }
                else
                {
                    // Clearing happens before the other rows are rechecked, so a row that clashed
                    // only with this one finds no conflict on its pass.
                    roleModel.ClearErrors(nameof(SelroTor.Models.RoleModel.NameModel));
                    // Rows that still show a NameModel error are validated again. ToList takes a
                    // snapshot so the recursive calls cannot change the sequence while it is being
                    // walked. A row that is still blank keeps its "RoleNameCantNull" error.
                    foreach (var other in RoleModels.Where(x => x != roleModel && x.GetErrors(nameof(SelroTor.Models.RoleModel.NameModel)).Cast<string>().Any()).ToList())
                        ValidCurrentPage(other, nameof(SelroTor.Models.RoleModel.NameModel));
                }
            }

            // Reached only when the name is filled and unique. It still marks the page as updated
            // and recomputes HasErrors over the non-removed rows.
            HasUpdate = true;
            HasErrors = RoleModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
        }

        /// <summary>
        /// 刷新选择状态
        /// </summary>
        private void RefreshAllSelectedState()
        {
            // Rows pending deletion are left out, and so are the built-in rows (their boxes are
            // disabled) when telling whether all are selected. The header checkbox is false when
            // none are selected, true when all are, and null (indeterminate) when only some are.
            AnyItemsSelected = RoleModels.Where(x => x.EditedType != EditType.Remove).Any(x => x.IsSelect);
            // For example, take a page with IDs 1, 2, 5 and 6, where only 5 is selected:
            // AnyItemsSelected is true, allSelected is false because 6 is not selected,
            // noneSelected is false, and the header becomes null. Selecting 6 as well makes the
            // header true.
            var allSelected = RoleModels.Where(x => x.EditedType != EditType.Remove && x.IsDefult).All(x => x.IsSelect);
            var noneSelected = RoleModels.Where(x => x.EditedType != EditType.Remove).All(x => !x.IsSelect);
            AreAllItemsSelected = noneSelected ? false : allSelected ? true : null;
        }

        /// <summary>
        /// 初始化按钮命令
        /// </summary>
        private void InitCommand()
        {
            // Called from Init, so these commands exist before the constructor builds the columns
            // and the view binds.
            PageChangeCommand = new RelayCommand(PageChangedExecute);

            AddLineBtnCommand = new RelayCommand(AddLineBtnExecute);

            SearchCommand = new RelayCommand(SearchExecute);

            CellEditEndingCommand = new RelayCommand<DataGridCellEditEndingEventArgs>(CellEditEndingExecute);
        }

        private List<Scada.Data.Entities.Role> RoleList { get; set; }

        /// <summary>
        /// 缓存全部角色
        /// </summary>
        private void InitRolesAll()
        {
            // Blocks on the asynchronous load. GetAwaiter().GetResult() rethrows the original
            // exception if the load fails.
            RoleList = RoleService.LoadAllAsync().GetAwaiter().GetResult();
            // Sorting by ID makes positional paging, which uses index startIndex + i, follow ID
            // order.
            RoleList = RoleList.OrderBy(r => r.ID).ToList();
            RolesAll = new ObservableCollection<Scada.Data.Entities.Role>(RoleList);
            // The first page holds min(PageSize, role count) rows. Init sets PageSize to 10 before
            // this runs, so 23 roles give 10 rows and 7 roles give 7.
            int count = RolesAll.Count > PageSize ? PageSize : RolesAll.Count;
            for (int i = 0; i < count; i++)
            {
                // Each Add raises CollectionChanged, which attaches the row handlers and validates
                // the name.
                RoleModels.Add(RoleCloneToRoleModel(RolesAll[i]));
            }
            RoleModelsCloneList.Clear();
            // Keeps a separate list object that holds references to the same row instances as
            // RoleModels.
            RoleModelsCloneList = new List<SelroTor.Models.RoleModel>(RoleModels);
            // The ObservableCollection constructor copied the roles into its own storage, so
            // clearing RoleList does not empty RolesAll.
            RoleList.Clear();
        }

        /// <summary>
        /// 初始化分页数据
        /// </summary>
        private void InitPagesParameter()
        {
            // Cleared first so that calling this again does not duplicate the options.
            PageSizeOptions.Clear();
            PageSizeOptions.Add("5条/页");
            PageSizeOptions.Add("10条/页");
            PageSizeOptions.Add("20条/页");
            PageSizeOptions.Add("All");
            // Ceiling division needs PageSize to be positive. For example, 23 roles at 10 per page
            // give 3 pages, 20 roles give 2, and 7 roles give 1.
            if (RolesAll.Count > PageSize)
            {
                if (RolesAll.Count % PageSize == 0)
                    TotalPages = RolesAll.Count / PageSize;
                else
                    TotalPages = ((RolesAll.Count / PageSize) + 1);
            }
            else
                TotalPages = 1;

            // Setting the page also records OldCurrentPage, which is 1 on the first call.
            CurrentPage = 1;

            Watermark = LanguageManager["EnterRoleName"];
        }

        /// <summary>
        /// 初始化列集合
        /// </summary>
        public void InitDataGridColumns()
        {
            // Cleared first so the public method can rebuild the columns without duplicates.
            // Headers are language texts, and CellEditEndingExecute identifies columns by
            // comparing them, so a header change here must be matched there.
            DataGridColumns.Clear();
            // The header is a CheckBox element, not text, which is how CellEditEndingExecute
            // recognises and skips this column. Both templates also receive IsDefult, which is
            // false only for roles 1 and 2.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = CreateHeaderCheckBox(),
                CellTemplate = TemplatesProvider.Instance.CreateCellTemplateCheckBox(nameof(SelroTor.Models.RoleModel.IsSelect), nameof(SelroTor.Models.RoleModel.IsDefult)),
                CellEditingTemplate = TemplatesProvider.Instance.CreateCellingTemplateCheckBox(nameof(SelroTor.Models.RoleModel.IsSelect), nameof(SelroTor.Models.RoleModel.IsDefult))
            });

            // The ID column is read-only with a fixed width of 80. Edits ending in it never mark a
            // row.
            DataGridColumns.Add(new DataGridTextColumn
            {
                IsReadOnly = true,
                Header = LanguageManager["ID"],
                Width = 80,
                MaxWidth = 80,
                MinWidth = 80,
                Binding = new Binding(nameof(SelroTor.Models.RoleModel.ID))
            });

            // The editing TextBox's IsReadOnly is bound to IsNameEditable, so true locks the name.
            // New rows start at false, and ReadCurrentPageUserData sets every row to true after a
            // save.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["RoleName"],
                Width = 150,
                CellTemplate = CreateCellTemplate(nameof(RoleModel.NameModel)),
                CellEditingTemplate = CreateEditingTemplate(nameof(RoleModel.NameModel), nameof(RoleModel.IsNameEditable))
            });

            // The column headed with the "UDID" key lets the user pick a view name for
            // DefaultPageModel from ViewNodes through a ComboBox.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["UDID"],
                Width = 200,
                CellTemplate = CreateCellTemplateComboxColumn(nameof(RoleModel.DefaultPageModel)),
                CellEditingTemplate = CreateEditingTemplateComboxColumn(nameof(ViewNodes), nameof(RoleModel.DefaultPageModel))
            });

            // Has only a cell template. Changes reach the model through the EnabledModel handler
            // instead of an editing template.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["EnabledStatus"],
                Width = 90,
                CellTemplate = TemplatesProvider.Instance.CreateCellTemplateCheckBoxColumn(nameof(SelroTor.Models.RoleModel.EnabledModel), nameof(SelroTor.Models.RoleModel.IsDefult))
            });

            // The description cell shows DescrModel. Its editing template also receives IsDefult.
            DataGridColumns.Add(new DataGridTemplateColumn
            {
                Header = LanguageManager["Description"],
                Width = 160,
                CellTemplate = CreateCellTemplate(nameof(RoleModel.DescrModel)),
                CellEditingTemplate = TemplatesProvider.Instance.CreateEditingTemplateDescrTextBox(nameof(RoleModel.DescrModel), nameof(SelroTor.Models.RoleModel.IsDefult))
            });
        }

        private void ViewsConfigChangedExecute(object sender, ViewsConfigChangedMessage viewsConfig)
        {

            // The collection is cleared and refilled in place, so the combobox bindings with
            // Source set to this keep the same collection. Existing rows keep the DefaultPageModel
            // names they already had.
            ViewNodes.Clear();
            ViewNodes.AddRange(viewsConfig.Nodes);
        }

        // 创建表头的全选 CheckBox
        private FrameworkElement CreateHeaderCheckBox()
        {
            // Centred so it lines up with the per-row selection boxes.
            var checkBox = new CheckBox()
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            // 绑定到 ViewModel 的属性以控制表头 CheckBox 的状态
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(AreAllItemsSelected))
            {
                Source = this,
                Mode = BindingMode.TwoWay
            });

            // Clicking a ToggleButton toggles IsChecked, which the two-way binding pushes into
            // AreAllItemsSelected, before the command runs. The command therefore reads the new
            // state. A non-three-state box clicked while indeterminate becomes checked.
            checkBox.SetValue(ButtonBase.CommandProperty, SelectItemAllCheckCommand);
            return checkBox;
        }

        /// <summary>
        /// 全选
        /// </summary>
        [RelayCommand]
        private void SelectItemAllCheck()
        {
            // 根据表头 CheckBox 的状态更新所有行的选中状态
            if (AreAllItemsSelected.HasValue)
            {
                // A null (indeterminate) header value changes nothing. Otherwise every row except
                // IDs 1 and 2 gets the header value, including rows marked Remove.
                bool isChecked = AreAllItemsSelected.Value;
                foreach (var item in RoleModels)
                {
                    // Each IsSelect assignment triggers RefreshAllSelectedState through the row
                    // handler, which writes the final header state back.
                    if (item.ID != 1 && item.ID != 2)
                    {
                        item.IsSelect = isChecked;
                    }
                }
            }
        }

        /// <summary>
        /// 切换页数
        /// </summary>
        private void PageChangedExecute()
        {
            // Paging runs over SearchAllRoles while a search filter is active, and over the full
            // cache otherwise. Switching pages throws away pending change lists, so callers must
            // confirm unsaved edits first.
            if (!SearchFlag)
            {
                // Clear raises a single Reset, and each added row is then validated through
                // CollectionChanged.
                RoleModels.Clear();

                // For example, on page 3 with a size of 10, startIndex is 20. With 23 roles the
                // count is 3. If startIndex is past the end, the count is zero or negative, the
                // loop does not run, and the page is empty.
                int startIndex = (CurrentPage - 1) * PageSize;
                int count = RolesAll.Count - startIndex > PageSize ? PageSize : RolesAll.Count - startIndex;
                for (int i = 0; i < count; i++)
                {
                    RoleModels.Add(RoleCloneToRoleModel(RolesAll[startIndex + i]));
                }
                TotalItems = RolesAll.Count;
                RoleModelsCloneList.Clear();
                // The snapshot of rows is refreshed only for unfiltered pages. Search pages leave
                // it unchanged.
                RoleModelsCloneList = new List<SelroTor.Models.RoleModel>(RoleModels);
            }
            else
            {
                RoleModels.Clear();
                int startIndex = (CurrentPage - 1) * PageSize;
                int count = SearchAllRoles.Count - startIndex > PageSize ? PageSize : SearchAllRoles.Count - startIndex;
                for (int i = 0; i < count; i++)
                {
                    RoleModels.Add(RoleCloneToRoleModel(SearchAllRoles[startIndex + i]));
                }
                // During a search, TotalItems counts the matches rather than the whole cache.
                TotalItems = SearchAllRoles.Count;
            }
            // Pending change lists are discarded. Callers that ask about unsaved changes clear
            // RemoveRoleModels themselves.
            RolesAdd.Clear();
            RolesRemove.Clear();
            RolesEdit.Clear();
            // Validating the freshly added rows set HasUpdate, so it is reset here and a new page
            // starts clean.
            HasUpdate = false;
        }

        /// <summary>
        /// 添加角色权限表
        /// </summary>
        private void AddLineBtnExecute()
        {
            // New IDs start at 100 and go one above the highest ID on the current page or among
            // the stored roles. For example, if the page holds IDs 1, 2 and 104, the next row
            // gets 105, or 108 when a stored role on another page has ID 107.
            var maxModel = RoleModels.Count > 0 ? RoleModels.Aggregate((s1, s2) => s1.ID > s2.ID ? s1 : s2) : null;

            // The new row starts with HasErrors preset and an empty name, so validation flags it
            // at once and upload stays disabled until it is named. IsNameEditable false leaves its
            // name TextBox writable, and its page defaults to the first view, or null when there
            // are none.
            RoleModels.Add(new SelroTor.Models.RoleModel
            {
                ID = Math.Max(maxModel == null || maxModel.ID < 100 ? 100 : maxModel.ID + 1, RolesAll.Count > 0 ? RolesAll.Max(x => x.ID) + 1 : 0),
                EditedType = EditType.AddNew,
                HasErrors = true,
                IsNameEditable = false,
                DefaultPageModel = ViewNodes.Count > 0 ? ViewNodes[0].Name : null,
            });
        }

        /// <summary>
        /// 删除角色权限表
        /// </summary>
        [RelayCommand(CanExecute = nameof(AnyItemsSelected))]
        private void DelLineBtn()
        {
            // Nothing changes unless the user confirms.
            if (DialogHelper.ShowConfrim(LanguageManager["IsDeleteData"], LanguageManager["Message"], LanguageManager["Confirm"],LanguageManager["Cancel"]))
            {
                // The loop runs backwards because RemoveAt shifts the later indices.
                for (int i = RoleModels.Count - 1; i >= 0; i--)
                {
                    // Roles 1 and 2 are built in and are never deleted, even when selected, and a
                    // row already marked Remove is not added to the deletes again.
                    if (RoleModels[i].IsSelect && RoleModels[i].ID != 1 && RoleModels[i].ID != 2 && RoleModels[i].EditedType != EditType.Remove)
                    {
                        if (RoleModels[i].EditedType == EditType.AddNew)
                        {
                            // A row that was never stored is simply dropped. The Remove
                            // notification detaches its handlers, and nothing is sent for it.
                            RoleModels.RemoveAt(i);
                        }
                        else
                        {
                            // A stored row stays visible but disabled, marked Remove and listed in
                            // RemoveRoleModels. It is deleted only when changes are saved.
                            RoleModels[i].RowEnable = false;
                            RoleModels[i].IsDelete = true;
                            RoleModels[i].EditedType = EditType.Remove;
                            RemoveRoleModels.Add(RoleModels[i]);
                            HasUpdate = true;
                        }
                    }
                }
                // Recomputed because removed rows no longer count, so deleting the only invalid
                // row can re-enable upload.
                HasErrors = RoleModels.Any(x => x.EditedType != EditType.Remove && x.HasErrors);
                AnyItemsSelected = false;
            }
        }

        /// <summary>
        /// The generated UploadBtnCommand asks this whenever HasErrors or HasUpdate changes. Upload
        /// requires at least one update and no errors.
        /// </summary>
        private bool CanUpload => !HasErrors && HasUpdate;

        /// <summary>
        /// 上传按钮
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanUpload))]
        private void UploadBtn() => SubmitUserData(false);

        /// <summary>
        /// 查询角色表
        /// </summary>
        private void SearchExecute()
        {
            // JudgeUserDataUnchanged also rebuilds RolesAdd, RolesEdit and RolesRemove, which the
            // save below submits.
            if (!JudgeUserDataUnchanged())
            {
                // Yes returns true, no returns false and cancel returns null. Each answer is
                // handled separately below.
                var answer = DialogHelper.ShowYesNoCancel(LanguageManager["RoleDataNoSave"], LanguageManager["Message"]);
                if (answer == true)
                {
                    // With invalid rows or with deletions of roles still in use, the search is
                    // abandoned and the page stays as it was.
                    if (JudgeUserModelHasError())
                    {
                        return;
                    }
                    if (JudgeRoleCited())
                    {
                        return;
                    }
                    // Blocks until the save finishes, then reloads the cache so that new rows get
                    // their stored IDs.
                    SubmitPage(RolesAdd, RolesRemove, RolesEdit).GetAwaiter().GetResult();
                    ReadCurrentPageUserData();    
                    foreach (var item in RoleModels)
                    {
                        item.EditedType = EditType.NoChange;
                    }
                    RolesAdd.Clear();
                    RolesRemove.Clear();
                    RolesEdit.Clear();
                    RemoveRoleModels.Clear();
                    HasUpdate = false;
                    UpdateIsModified(false);
                }
                else if (answer == false)
                {
                    // On "no", the pending lists are dropped. The rows themselves are replaced
                    // when the search below reloads the page.
                    RolesAdd.Clear();
                    RolesRemove.Clear();
                    RolesEdit.Clear();
                    RemoveRoleModels.Clear();
                    HasUpdate = false;
                    UpdateIsModified(false);
                }
                else
                {
                    return;
                }
            }
            // IsNullOrWhiteSpace alone already covers null and empty text. An empty search returns
            // to unfiltered paging starting at page 1.
            if (string.IsNullOrEmpty(SearchText) || string.IsNullOrWhiteSpace(SearchText))
            {
                SearchFlag = false;
                TotalItems = RolesAll.Count();
                if (RolesAll.Count > PageSize)
                {
                    if (RolesAll.Count % PageSize == 0)
                        TotalPages = RolesAll.Count / PageSize;
                    else
                        TotalPages = ((RolesAll.Count / PageSize) + 1);
                }
                else
                    TotalPages = 1;
                CurrentPage = 1;
                PageChangedExecute();
                HasUpdate = false;
                UpdateIsModified(false);
                return;
            }

            if (IsRecover)
            {
                RoleModelsCloneList = new List<SelroTor.Models.RoleModel>(RoleModels);
            }
            // Works on a copy so that narrowing to an exact ID match leaves RolesAll untouched.
            var allRolesList = new List<Scada.Data.Entities.Role>(RolesAll);

            int searchId = -1;
            // A numeric search that matches an ID exactly finds only that role, which is then
            // paged and counted as any search result.
            if (int.TryParse(SearchText, out searchId))
            {
                var searchRole = allRolesList.FindFirst(s => s.ID == searchId);
                if (searchRole != null)
                {
                    allRolesList = new List<Scada.Data.Entities.Role> { searchRole };
                }
            }
            string defaultPage = string.Empty;
            // Only the first view whose name contains the text, case-sensitively, is used. Its
            // page string "/" followed by its Id is matched by containment, so view 12 gives "/12"
            // and also matches a stored "/123".
            var viewNode = ViewNodes.FirstOrDefault(s => s.Name.Contains(SearchText));
            if (viewNode != null)
            {
                defaultPage = "/" + viewNode.Id.ToString();
            }
            // The filter is lazy and is evaluated again by Count and by the copy below.
            var searchRolesList = allRolesList.Where(s => s.ID == searchId || s.Name.Contains(SearchText) || (s.Descr != null && s.Descr.Contains(SearchText)) || (defaultPage != string.Empty && s.DefaultPage != null && s.DefaultPage.Contains(defaultPage)));
            if (searchRolesList.Count() > 0)
            {
                //模糊匹配
                SearchFlag = true;
                SearchAllRoles.Clear();
                SearchAllRoles = new List<Scada.Data.Entities.Role>(searchRolesList);
                TotalItems = SearchAllRoles.Count();
                if (SearchAllRoles.Count > PageSize)
                {
                    if (SearchAllRoles.Count % PageSize == 0)
                        TotalPages = SearchAllRoles.Count / PageSize;
                    else
                        TotalPages = ((SearchAllRoles.Count / PageSize) + 1);
                }
                else
                    TotalPages = 1;
                // Starts the results at page 1 and loads them through the search branch of
                // PageChangedExecute.
                CurrentPage = 1;
                PageChangedExecute();
                IsRecover = false;
                HasUpdate = false;
            }
            else
            {
                // No match leaves an empty grid. SearchFlag stays true, so paging also shows
                // nothing until the search text is cleared.
                RoleModels.Clear();
                SearchFlag = true;
                TotalItems = 0;
                TotalPages = 1;
                CurrentPage = 1;
                IsRecover = false;
            }
        }

        /// <summary>
        /// 单元格编辑结束提交数据
        /// </summary>
        private void CellEditEndingExecute(DataGridCellEditEndingEventArgs args)
        {
            // Cancelled edits are ignored entirely.
            if (args.EditAction == DataGridEditAction.Commit)
            {
                var editedItem = args.Row.Item as SelroTor.Models.RoleModel;

                // A DataGridCheckBoxColumn headed with the EnabledStatus text marks a NoChange row
                // as edited. Any check-box column stops here without setting the tab's modified
                // marker.
                if (args.Column is DataGridCheckBoxColumn checkBoxColumn)
                {
                    if (checkBoxColumn.Header.Equals(LanguageManager["EnabledStatus"]) && editedItem.EditedType == EditType.NoChange)
                    {
                        editedItem.EditedType = EditType.Edited;
                        HasUpdate = true;
                    }
                    return;
                }
                else if (args.Column.Header is CheckBox)
                {
                    return;
                }
                // A column without a header cannot be identified, so the edit is ignored.
                if (args.Column.Header == null)
                {
                    return;
                }
                // If the checkbox in the editing element already matches EnabledModel, nothing
                // changed.
                if (args.Column.Header.Equals(LanguageManager["EnabledStatus"]))
                {
                    var enabledCheckBox = TemplatesProvider.Instance.FindVisualChild<CheckBox>(args.EditingElement);
                    if (enabledCheckBox != null && enabledCheckBox.IsChecked == editedItem.EnabledModel)
                    {
                        return;
                    }
                }
                // The stored name is compared exactly, so changing only the case counts as an
                // edit. AddNew rows have no stored entry and return here, because they are already
                // tracked as new.
                if (args.Column.Header.Equals(LanguageManager["RoleName"]))
                {
                    var roleNameTextBox = TemplatesProvider.Instance.FindVisualChild<TextBox>(args.EditingElement);
                    if (roleNameTextBox != null)
                    {
                        // A stored role whose name differs from its saved one is marked edited.
                        var roleData = RolesAll.FirstOrDefault(s => s.ID == editedItem.ID);
                        if (roleData != null && !roleData.Name.Equals(roleNameTextBox.Text))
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
                }
                if (args.Column.Header.Equals(LanguageManager["UDID"]))
                {
                    var defaultPageComboBox = TemplatesProvider.Instance.FindVisualChild<ComboBox>(args.EditingElement);
                    if (defaultPageComboBox != null)
                    {
                        // A combobox with no string selection, or with the stored role's page, is
                        // not a change. The two-way selection binding has already copied the pick
                        // into DefaultPageModel, so the stored role is compared.
                        var roleData = RolesAll.FirstOrDefault(s => s.ID == editedItem.ID);
                        // && binds tighter than ||, so the method returns when nothing is selected
                        // or when a stored row's page is unchanged. For an AddNew row with a
                        // selection it falls through, keeps AddNew, and only sets the modified
                        // marker.
                        if (!(defaultPageComboBox.SelectedItem is string defaultPage) || roleData != null && defaultPage.Equals(RoleCloneToRoleModel(roleData).DefaultPageModel))
                        {
                            return;
                        }
                    }
                }
                if (args.Column.Header.Equals(LanguageManager["Description"]))
                {
                    var descrTextBox = TemplatesProvider.Instance.FindVisualChild<TextBox>(args.EditingElement);
                    if (descrTextBox != null)
                    {
                        // A null description and an empty text box count as equal, so opening and
                        // closing an empty description cell is not a change.
                        if (editedItem.DescrModel == null && descrTextBox.Text.Equals(string.Empty))
                        {
                            return;
                        }
                        else if (descrTextBox.Text.Equals(editedItem.DescrModel))
                        {
                            return;
                        }
                    }
                }
                // Edits in the ID column never mark anything.
                if (args.Column.Header.Equals(LanguageManager["ID"]))
                {
                    return;
                }
                else
                {
                    // Any other column still reaching this point turns a NoChange row into Edited.
                    // Rows that are already AddNew or Edited keep their state.
                    if (editedItem.EditedType == EditType.NoChange)
                    {
                        editedItem.EditedType = EditType.Edited;
                        HasUpdate = true;
                    }
                }
                // Sets the tab's modified marker for every edit that did not return early,
                // including edits on new rows.
                UpdateIsModified(true);
            }
        }

        /// <summary>
        /// 页面发生变化时的命令
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [RelayCommand]
        private async Task OnPageChanging(PageChangingEventArgs arg)
        {
            // The pager changes page only when there were no changes, or they were saved or
            // discarded. A cancelled prompt or a blocked save keeps the current page.
            arg.AllowChange = await ConfirmProceedWithUnsavedChangesAsync();
        }

        /// <summary>
        /// 更改未保存后函数
        /// </summary>
        private async Task<bool> ConfirmProceedWithUnsavedChangesAsync()
        {
            // With no pending changes, the result stays true and no dialog is shown.
            var canProceed = true;
            if (!JudgeUserDataUnchanged())
            {
                var answer = DialogHelper.ShowYesNoCancel(LanguageManager["RoleDataNoSave"], LanguageManager["Message"]);
                if (answer == true)
                {
                    // Invalid rows block the save. The method returns false so the caller stays
                    // put.
                    if (JudgeUserModelHasError())
                    {
                        canProceed = false;
                        return canProceed;
                    }
                    // If a deletion targets a role still used by a user, JudgeRoleCited restores
                    // those rows. The caller stays put so the user can review them.
                    if (JudgeRoleCited())
                    {
                        return canProceed = false;
                    }
                    // Submits the lists that JudgeUserDataUnchanged has just rebuilt, then reloads
                    // the cache so that new rows get their stored IDs.
                    await SubmitPage(RolesAdd, RolesRemove, RolesEdit);
                    ReadCurrentPageUserData();
                    foreach (var item in RoleModels)
                    {
                        item.EditedType = EditType.NoChange;
                    }
                    RolesAdd.Clear();
                    RolesRemove.Clear();
                    RolesEdit.Clear();
                    RemoveRoleModels.Clear();
                    UpdateIsModified(false);
                    canProceed = true;
                    return canProceed;
                }
                else if (answer == false)
                {
                    // On "no", the pending lists and deletions are dropped, and the caller then
                    // reloads rows from the cache.
                    RolesAdd.Clear();
                    RolesRemove.Clear();
                    RolesEdit.Clear();
                    canProceed = true;
                    HasUpdate = false;
                    RemoveRoleModels.Clear();
                    UpdateIsModified(false);
                    return canProceed;
                }
                // Cancel keeps the changes and the modified marker, and blocks the caller.
                if (!answer.HasValue)
                {
                    canProceed = false;
                    UpdateIsModified(true);
                    return canProceed;
                }
            }
            return canProceed;
        }

        /// <summary>
        /// 关闭检查
        /// </summary>
        public (bool OK, string message) CanClose()
        {
            // This blocks synchronously. The save that the method awaits completes at once, so it
            // completes on the calling thread and cannot deadlock here.
            return (this.ConfirmProceedWithUnsavedChangesAsync().GetAwaiter().GetResult(), string.Empty);
        }

        /// <summary>
        /// 克隆角色表
        /// </summary>
        /// <param name="roleModel"></param>
        private Scada.Data.Entities.Role RoleModelCloneToRole(SelroTor.Models.RoleModel roleModel)
        {
            // AddNew rows are sent with ID 0. The ID shown in the grid (100 and up) is only a
            // placeholder, and the real key is read back by name in ReadCurrentPageUserData. A
            // stored role whose page names no known view keeps its stored page.
            return new Scada.Data.Entities.Role
            {
                ID = roleModel.EditedType == EditType.AddNew ? 0 : roleModel.ID,
                Name = roleModel.NameModel,
                Enabled = roleModel.EnabledModel,
                DefaultPage = ViewNodes.FirstOrDefault(s => s.Name.Equals(roleModel.DefaultPageModel)) is ViewNode view ? "/" + view.Id.ToString()
                    : roleModel.EditedType == EditType.AddNew ? "/" : RolesAll.FirstOrDefault(s => s.ID == roleModel.ID)?.DefaultPage,
                Descr = roleModel.DescrModel
            };
        }

        /// <summary>
        /// 克隆角色表
        /// </summary>
        /// <param name="role"></param>
        private SelroTor.Models.RoleModel RoleCloneToRoleModel(Scada.Data.Entities.Role role)
        {
            // Stays empty when the stored page is empty, is only "/", or names no known view.
            string defaultPage = string.Empty;
            if (!role.DefaultPage.IsNullOrEmpty() && role.DefaultPage.Length > 1)
            {
                var viewId = string.Empty;
                // The leading character is removed before comparing with view Ids, so "/12" is
                // compared as "12".
                viewId = role.DefaultPage.Remove(0, 1);
                var view = ViewNodes.FirstOrDefault(s => s.Id.ToString().Equals(viewId));
                if (view != null)
                    defaultPage = view.Name;
                else
                {
                    // The full string is tried only when the shortened one matches no view. For
                    // example, a stored "12" is first tried as "2" and picks view 2 if it exists,
                    // and only otherwise picks view 12.
                    viewId = role.DefaultPage;
                    var bareIdView = ViewNodes.FirstOrDefault(s => s.Id.ToString().Equals(viewId));
                    if (bareIdView != null)
                        defaultPage = bareIdView.Name;
                }
            }
            // IsDefult is false only for roles 1 and 2, which the templates and SelectItemAllCheck
            // treat as built in. IsNameEditable is left at the model's default.
            return new SelroTor.Models.RoleModel
            {
                ID = role.ID,
                NameModel = role.Name,
                DescrModel = role.Descr,
                DefaultPageModel = defaultPage,
                EnabledModel = role.Enabled,
                IsDefult = role.ID == 1 || role.ID == 2 ? false : true
            };
        }

        /// <summary>
        /// 保存角色表数据，prompt 是否提示
        /// </summary>
        public bool SubmitUserData(bool prompt = true)
        {
            // Returns false without saving while any non-removed row has errors.
            if (JudgeUserModelHasError())
            {
                return false;
            }

            var unchanged = JudgeUserDataUnchanged();

            // No pending changes: returns true and nothing is saved.
            if (unchanged) return unchanged;
            else
            {
                // With prompt true and pending changes, nothing is saved and the method returns
                // false.
                if (!prompt)
                {
                    // When some deletions are still in use, those rows are restored and the method
                    // returns true without saving the other pending changes.
                    if (JudgeRoleCited())
                    {
                        return true;
                    }
                    // Blocks until the save is done, then reloads the cache and marks every
                    // visible row as unchanged.
                    SubmitPage(RolesAdd, RolesRemove, RolesEdit).GetAwaiter().GetResult();
                    ReadCurrentPageUserData();
                    foreach (var item in RoleModels)
                    {
                        item.EditedType = EditType.NoChange;
                    }
                    RolesAdd.Clear();
                    RolesRemove.Clear();
                    RolesEdit.Clear();
                    HasUpdate = false;
                    RemoveRoleModels.Clear();
                }
            }
            // Returns the earlier unchanged flag, so after a save in the branch above the result
            // is false.
            return unchanged;
        }

        /// <summary>
        /// 提交分页信息到数据库
        /// </summary>
        private async Task SubmitPage(List<Scada.Data.Entities.Role> add, List<Scada.Data.Entities.Role> remove, List<Scada.Data.Entities.Role> update)
        {
            // The lists are passed as add, remove, update. The message below uses the order
            // update, add, remove.
            await RoleService.SubmitPageAsync(add, remove, update);
            UpdateIsModified(false);
            WeakReferenceMessenger.Default.Send(new MessageRole(update, add, remove));
            // Announces that the Role data changed so that other views can reload.
            WeakReferenceMessenger.Default.Send(new SelroTor.ViewModels.Messages.ConfigDataMessages.ConfigDatabaseUpdateMessage("Role"));
        }

        /// <summary>
        /// Checks each pending deletion against UserService. Roles still referenced by a user are
        /// taken out of RemoveRoleModels and their rows restored, and the method returns true when
        /// at least one was found. Callers then stop before submitting.
        /// </summary>
        public bool JudgeRoleCited()
        {
            bool result = false;
            // With no pending deletions there is nothing to check, and the result is false.
            if (RemoveRoleModels.Count > 0)
            {
                List<SelroTor.Models.RoleModel> interceptRemove = new List<SelroTor.Models.RoleModel>();
                List<SelroTor.Models.RoleModel> updateList = new List<SelroTor.Models.RoleModel>();
                List<SelroTor.Models.RoleModel> addList = new List<SelroTor.Models.RoleModel>();
                // Edited and added rows on the page are counted only to decide below whether
                // anything is left to save.
                foreach (var item in RoleModels)
                {
                    if (item.EditedType == EditType.Edited)
                    {
                        updateList.Add(item);
                    }
                    else if (item.EditedType == EditType.AddNew)
                    {
                        addList.Add(item);
                    }
                }

                // The loop runs backwards because entries are removed from RemoveRoleModels while
                // iterating.
                for (int i = RemoveRoleModels.Count - 1; i >= 0; i--)
                {
                    // One lookup per pending deletion, by the row's ID.
                    if (UserService.VerifyRoleCitedbyId(RemoveRoleModels[i].ID))
                    {
                        result = true;
                        interceptRemove.Add(RemoveRoleModels[i]);
                        RemoveRoleModels.RemoveAt(i);
                    }
                }
                if (result)
                {
                    // A single notice covers all the blocked deletions.
                    DialogHelper.ShowInfo(LanguageManager["UserDelectCancle"], LanguageManager["Message"], LanguageManager["Confirm"]);
                    foreach (var item in interceptRemove)
                    {
                        // Blocked rows return to NoChange, become enabled again and are
                        // deselected, which also updates the header checkbox through the row
                        // handlers.
                        item.EditedType = EditType.NoChange;
                        item.IsDelete = false;
                        item.RowEnable = true;
                        item.IsSelect = false;
                    }
                    // If the blocked deletions were the only change, HasUpdate is cleared so that
                    // upload is disabled again.
                    if (RemoveRoleModels.Count == 0 && updateList.Count == 0 && addList.Count == 0)
                    {
                        HasUpdate = false;
                    }
                }
                updateList.Clear();
                addList.Clear();
            }
            return result;
        }

        /// <summary>
        /// 角色数据是否被编辑过
        /// </summary>
        /// <returns></returns>
        private bool JudgeUserDataUnchanged()
        {
            // The three lists are rebuilt on every call, so this must run just before SubmitPage
            // to send the current state.
            RolesRemove.Clear();
            RolesAdd.Clear();
            RolesEdit.Clear();
            List<Scada.Data.Entities.Role> currentRoles = new List<Scada.Data.Entities.Role>();
            foreach (var item in RoleModels)
            {
                if (item.EditedType == EditType.Edited)
                {
                    RolesEdit.Add(RoleModelCloneToRole(item));
                }
                else if (item.EditedType == EditType.AddNew)
                {
                    RolesAdd.Add(RoleModelCloneToRole(item));
                }
                // Every row on the page, including rows marked Remove, goes into currentRoles for
                // the comparison.
                currentRoles.Add(RoleModelCloneToRole(item));
            }
            foreach (var item in RemoveRoleModels)
            {
                RolesRemove.Add(RoleModelCloneToRole(item));
            }
            // With no edited, added or removed rows, the data counts as unchanged without asking
            // RoleService.
            if (RolesEdit.Count == 0 && RolesAdd.Count == 0 && RolesRemove.Count == 0)
            {
                return true;
            }
            else
            {
                // Query receives the page and size in effect before the latest change, and the
                // result of Compare over the page rows becomes the answer.
                RoleService.Query(OldCurrentPage, OldPageSize);
                var unchanged = RoleService.Compare(currentRoles);
                currentRoles.Clear();
                return unchanged;
            }
        }

        /// <summary>
        /// 读取页面数据
        /// </summary>
        private void ReadCurrentPageUserData()
        {
            // Additions or deletions change the stored set, so the whole cache is replaced. Edits
            // alone only refresh the cached entries.
            if (RolesAdd.Count > 0 || RolesRemove.Count > 0)
            {
                RoleList = RoleService.LoadAllAsync().GetAwaiter().GetResult();
                RoleList = RoleList.OrderBy(r => r.ID).ToList();
                RolesAll = new ObservableCollection<Scada.Data.Entities.Role>(RoleList);
                #region 有删除按钮，页面数据没有问题
                // After a deletion, the current page is rebuilt from the fresh cache at the same
                // CurrentPage and size, and the header checkbox is reset.
                if (RolesRemove.Count > 0)
                {
                    RoleModels.Clear();
                    int startIndex = (CurrentPage - 1) * PageSize;
                    int count = RolesAll.Count - startIndex > PageSize ? PageSize : RolesAll.Count - startIndex;
                    for (int i = 0; i < count; i++)
                    {
                        RoleModels.Add(RoleCloneToRoleModel(RolesAll[startIndex + i]));
                    }
                    TotalItems = RolesAll.Count;
                    RoleModelsCloneList.Clear();
                    RoleModelsCloneList = new List<SelroTor.Models.RoleModel>(RoleModels);
                    AreAllItemsSelected = false;
                }
                #endregion 
                #region 有添加按钮更新主键
                // New rows were shown with placeholder IDs. Each row takes the ID of the stored
                // role with exactly the same name. When a deletion already rebuilt the page, the
                // rows carry their stored IDs already.
                if (RolesAdd.Count > 0)
                {
                    foreach (var item in RoleModels)
                    {
                        var roleData = RolesAll.FirstOrDefault(s => s.Name.Equals(item.NameModel));
                        if (roleData != null)
                            item.ID = roleData.ID;
                    }
                }
                #endregion
            }
            else
            {
                // Only edits were saved, so the cached Role objects are updated in place by ID and
                // the rows on the page stay as they are.
                RoleList = RoleService.LoadAllAsync().GetAwaiter().GetResult();
                RoleList = RoleList.OrderBy(r => r.ID).ToList();
                foreach (var item in RoleList)
                {
                    var roleData = RolesAll.FirstOrDefault(s => s.ID == item.ID);
                    if (roleData != null)
                    {
                        roleData.ID = item.ID;
                        roleData.Enabled = item.Enabled;
                        roleData.Name = item.Name;
                        roleData.Descr = item.Descr;
                        roleData.DefaultPage = item.DefaultPage;
                    }
                }
            }
            // RoleList was either copied into RolesAll or used only to refresh entries, so
            // clearing it does not affect the cache.
            RoleList.Clear();

            bool anySelected = false;
            foreach (var roleModel in RoleModels)
            {
                // After a save every name becomes read-only, because the name TextBox binds
                // IsReadOnly to IsNameEditable.
                roleModel.IsNameEditable = true;
                if (roleModel.IsSelect) anySelected = true;
            }
            // AnyItemsSelected is only cleared here, never set, so a selection that survives the
            // reload keeps the delete command enabled.
            if (!anySelected)
            {
                AnyItemsSelected = false;
            }
        }


        #region 资源释放
        [XvisualCommon.AOP.LoadingAOP.Loading(10000, 500)]
        public void Init()
        {
            // The order matters: commands first, then PageSize, then the cache and first page,
            // then the paging figures that divide by PageSize.
            HasErrors = false;
            HasUpdate = false;
            AnyItemsSelected = false;
            InitCommand();
            // The first assignment records OldPageSize as 10 through the fallback in the setter.
            PageSize = 10;
            InitRolesAll();
            InitPagesParameter();
            IsInit = true;
            TotalItems = RolesAll.Count;
            // Loading rows ran validation and set HasUpdate, so it is cleared once more at the
            // end.
            HasUpdate = false;
        }

        public void CloseClean()
        {
            // Empties the page and the cache. Init can refill them later, and it sets IsInit back
            // to true.
            RoleModels.Clear();
            RolesAll.Clear();
            IsInit = false;
        }

        public void Dispose()
        {
        }

        private void UpdateIsModified(bool IsModified)
        {
            // When no open document has this ContentId, the call does nothing.
            var view = _DockManager.Documents.FirstOrDefault(s => s.ContentId.Equals(this.ContentId));
            if (view != null)
                view.SetIsModified_WPF(IsModified);
        }

        #endregion

        #region 创建BuildTemplates

        /// <summary>
        /// 判断是否有错误
        /// </summary>
        /// <returns></returns>
        private bool JudgeUserModelHasError()
        {
            // HasErrors only counts rows that are not marked Remove.
            return HasErrors;
        }

        private DataTemplate CreateCellTemplate(string propertyName)
        {
            DataTemplate cellTemplateTextBlock = new DataTemplate();
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            // Two-way with a LostFocus trigger, although a TextBlock only displays the value.
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });

            textBlockFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // The style is read from the application resources by key and applied to every display
            // cell built here.
            var textColumnStyle = (System.Windows.Style)Application.Current.Resources["MaterialDesignDataGridTextColumnStyle"];
            textBlockFactory.SetValue(FrameworkElement.StyleProperty, textColumnStyle);

            cellTemplateTextBlock.VisualTree = textBlockFactory;
            return cellTemplateTextBlock;
        }

        private DataTemplate CreateEditingTemplate(string propertyName, string isReadOnlyProperty)
        {
            DataTemplate editingTemplateTextBox = new DataTemplate();
            FrameworkElementFactory textBoxFactory = new FrameworkElementFactory(typeof(TextBox));
            textBoxFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // NameModel or DescrModel updates when the box loses focus. For NameModel this is what
            // triggers ValidCurrentPage through the row handler.
            textBoxFactory.SetBinding(TextBox.TextProperty, new Binding(propertyName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });

            // The given property controls IsReadOnly, so a true value locks the box.
            textBoxFactory.SetBinding(TextBox.IsReadOnlyProperty, new Binding(isReadOnlyProperty));
            var textBoxStyle = (System.Windows.Style)Application.Current.Resources["MaterialDesignTextBox"];
            textBoxFactory.SetValue(FrameworkElement.StyleProperty, textBoxStyle);

            editingTemplateTextBox.VisualTree = textBoxFactory;
            return editingTemplateTextBox;
        }

        private DataTemplate CreateCellTemplateComboxColumn(string propertyName)
        {
            DataTemplate cellTemplate = new DataTemplate();
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            // The display cell shows the view name held in DefaultPageModel.
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName));
            textBlockFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            cellTemplate.VisualTree = textBlockFactory;
            return cellTemplate;
        }

        private DataTemplate CreateEditingTemplateComboxColumn(string ItemSourceName, string SelectItemNames)
        {
            DataTemplate editingTemplateCombox = new DataTemplate();
            FrameworkElementFactory comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
            comboBoxFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            // The source is this view model's ViewNodes, passed through
            // GUIDListToStringListConverter. CellEditEndingExecute expects the selected item to be
            // a string.
            comboBoxFactory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(ItemSourceName)
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                Converter = new GUIDListToStringListConverter()
            });
            // Selector.SelectedItem binds two-way by default, so a pick is written into the row's
            // DefaultPageModel before the edit ends.
            comboBoxFactory.SetBinding(Selector.SelectedItemProperty, new Binding(SelectItemNames));

            editingTemplateCombox.VisualTree = comboBoxFactory;
            return editingTemplateCombox;
        }

        #endregion
    }
}
