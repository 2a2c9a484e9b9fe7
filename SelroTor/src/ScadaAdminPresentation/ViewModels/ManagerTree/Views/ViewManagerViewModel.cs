/*
 * Maintains the project's tree of view folders and views for the admin UI. It loads flat view
 * metadata from the current project, nests it under one synthetic root, and offers commands to
 * add, configure, delete, open, expand and collapse nodes, plus reordering by drag-and-drop. Each
 * change updates both the in-memory ViewNode tree and the project's view store, converting nodes
 * to ViewMeta with IMapper. Adding a view, removing, changing settings, loading and clearing also
 * broadcast a ViewsConfigChangedMessage carrying the current view list. SelectedNode decides which
 * commands can run, and LoadNodes must run before the commands have a tree to act on.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DryIoc;
using MoreLinq;
using Scada.Admin.App.Code;
using Scada.Admin.App.Extension;
using Scada.Admin.Interfaces;
using Scada.Admin.Messages;
using Scada.CustomDataExt.Interfaces;
using Scada.CustomDataExt.Models;
using Scada.Web;
using ScadaAdminPresentation.Extension;
using ScadaAdminPresentation.Messages;
using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.Models.Enums;
using ScadaAdminPresentation.Views.View;
using System.Collections.ObjectModel;
using System.IO;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Interfaces;
using XvisualCommon.Language;
using XvisualCommon.Services;
using SelroTor.ViewModels;
using SelroTor.ViewModels.Messages.DocumentMessage.Views;
using ILogger = Scada.Log.ILogger;

namespace ScadaAdminPresentation.ViewModels.ManagerTree.Views
{
    /// <summary>
    /// 视图主页树
    /// </summary>
    [RegisterAsService(Lifetime.Singleton)]
    public partial class ViewManagerViewModel : ViewModelBase
    {
        #region 字段

        private IMapper _mapper;
        private readonly IMessenger _messenger;
        private readonly IContainer container;
        private readonly AppData appData;


        private IDockManager DockManager;
        private IEditorFactory EditorFactory;
        /// <summary>
        /// Shared by every web-usage check, and reloaded from disk on each call to
        /// VerifyViewNodeCitedForWeb.
        /// </summary>
        private WebConfig webConfig;

        /// <summary>
        /// Changing the selection re-evaluates CanExecute for the five listed commands, so the add,
        /// remove, open and setting actions enable or disable as the selected node's type changes.
        /// </summary>
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AddFolderCommand), nameof(AddViewCommand),
            nameof(RemoveCommand), nameof(OpenCommand), nameof(SettingCommand))]
        private ViewNode _selectedNode;

        /// <summary>
        /// False while LoadNodes rebuilds the tree and after ClearNodes; true once the tree has
        /// been filled.
        /// </summary>
        [ObservableProperty]
        private bool _hasLoaded;

        /// <summary>
        ///WEB配置文件相对路径
        /// </summary>
        private readonly string ConfigFileRelativePath = Path.Combine("Instances", "Default", "XvisualWeb", "config");

        #endregion 字段

        #region 构造

        public ViewManagerViewModel(AppData appData, IDockManager dock, IEditorFactory factory, ILanguageManager languageManager, IMapper mapper, IMessenger messenger, IContainer container)
        {
            this.appData = appData;
            this.DockManager = dock;
            this.EditorFactory = factory;

            LoadResourceDictionary("ScadaAdminPresentation.View.ViewConfig");

            Lang = languageManager["ScadaAdminPresentation.View.ViewConfig"];
            _mapper = mapper;
            _messenger = messenger;
            this.container = container;
            webConfig = new WebConfig();
            // Drag-and-drop reordering reaches this view model only through this registration on
            // the injected messenger.
            messenger.Register<ViewNodeDropMessage>(this, OnViewNodeDropped);
        }

        public ILanguageDictionary Lang { get; }

        ~ViewManagerViewModel()
        {
            // Removes every registration of this recipient from the default weak-reference
            // messenger.
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }


        #endregion 构造

        #region 属性

        /// <summary>
        /// After LoadNodes this holds exactly one node, the synthetic root built by BuildTree.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ViewNode> _rootNodes = new();

        /// <summary>
        /// 视图列表
        /// </summary>
        public List<ViewNode> ViewList => RootNodes.TraverseTree()
            .Where(x => x.Type == ViewMetaType.View).ToList();

        /// <summary>
        ///项目视图接口
        /// </summary>
        private IProjectViews _projectViews => appData.CurrentProject.Views;

        /// <summary>
        /// 选中类型为视图
        /// </summary>
        private bool IsSelectedView
        {
            get
            {
                // A null selection yields a null type, so the check is false and Open is disabled.
                return SelectedNode?.Type == ViewMetaType.View;
            }
        }

        /// <summary>
        /// 选中类型为根节点或文件夹
        /// </summary>
        private bool IsSelectedFolderOrRoot
        {
            get
            {
                // Both add commands need a container to add into; with no selection both checks
                // are false.
                return SelectedNode?.Type == ViewMetaType.Root || SelectedNode?.Type == ViewMetaType.Folder;
            }
        }

        /// <summary>
        /// 选中类型为文件夹或视图
        /// </summary>
        private bool IsSelectedFolderOrView
        {
            get
            {
                return SelectedNode?.Type == ViewMetaType.Folder || SelectedNode?.Type == ViewMetaType.View;
            }
        }

        #endregion 属性

        #region 命令

        /// <summary>
        /// 添加视图
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsSelectedFolderOrRoot))]
        private async void AddView()
        {
            // Creation goes through the config dialog in CreateNode, which may be cancelled.
            if (SelectedNode != null)
            {
                CreateNode(ViewMetaType.View);
            }

            //重载视图
            _messenger.Send(new ViewsConfigChangedMessage(ViewList));
        }

        /// <summary>
        /// 添加文件夹
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsSelectedFolderOrRoot))]
        private void AddFolder()
        {
            if (SelectedNode == null)
                return;
            // No ViewsConfigChangedMessage follows, because ViewList holds only View nodes and a
            // new folder does not change it.
            CreateNode(ViewMetaType.Folder);
        }

        /// <summary>
        /// 删除
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsSelectedFolderOrView))]
        private void Remove()
        {
            if (SelectedNode == null)
                return;
            // Maps the selected node together with its subtree, so deleting a folder also deletes
            // every view and folder inside it.
            var models = _mapper.Map<ViewMeta[]>(SelectedNode.TraverseTree());

            //视图元数据Id
            var Metaids = models.Select(x => x.Id);
            //视图元数据Id中是否有视图在使用
            if (Metaids.Any(x => this.container.Resolve<RoleService>().VerifyViewNodeCitedbyId(x.ToString())))
            {
                DialogHelper.ShowInfo(this["DeleteFailedRoleUse"], this["DeleteFailed_Title"], this["ReturnButton"]);
                return;
            }
            //识图元数据是否被web设置使用
            if (Metaids.Any(x => VerifyViewNodeCitedForWeb(x.ToString())))
            {
                DialogHelper.ShowInfo(this["DeleteFailedWebUse"], this["DeleteFailed_Title"], this["ReturnButton"]);
                return;
            }
            //打开试图中是否有视图
            if (Metaids.Any(x => DockManager.HasView(x.ToString())))
            {
                DialogHelper.ShowInfo(this["DeleteFailed_Message"], this["DeleteFailed_Title"], this["ReturnButton"]);
                return;
            }
            // Deletion happens only after the user confirms. The store is updated first, then the
            // node is detached from its parent. Parent is set for any folder or view, because the
            // synthetic root cannot be selected for removal.
            if (DialogHelper.ShowConfrim(this["ConfrimDialogContent"], this["ConfrimDialogTitle"], this["Confrim"],
                this["Cancel"]))
            {
                this._projectViews.Remove(models);
                SelectedNode.Parent!.RemoveNode(SelectedNode);
            }

            // Sent whether or not the user confirmed.
            this._messenger.Send(new ViewsConfigChangedMessage(ViewList));
        }

        /// <summary>
        /// 视图设置
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsSelectedFolderOrView))]
        private void Setting()
        {
            if (SelectedNode != null)
            {
                // The dialog edits a mapped copy, so cancelling leaves the tree node untouched.
                var nodeData = _mapper.Map<ViewNode>(SelectedNode);

                var vm = new ViewConfigViewModel(nodeData, false, ValidCanExecute);
                new ViewConfigView() { DataContext = vm }.ShowDialog();

                if (vm.Result == true)
                {
                    var viewMeta = this._mapper.Map<ViewMeta>(vm.Data);
                    // Switches on (type, old visibility, new visibility). Making any node visible
                    // also makes its hidden ancestors visible, and hiding a folder hides all its
                    // descendants. For example, un-hiding a view inside a hidden folder also
                    // un-hides that folder.
                    Action? action = (nodeData.Type, SelectedNode.IsVisible, nodeData.IsVisible) switch
                    {
                        (_, false, true) => () => SetAncestorsVisible(SelectedNode, true),
                        (ViewMetaType.Folder, true, false) => () => SetChildrenVisible(SelectedNode, false),
                        _ => null
                    };

                    // Copies the edited values onto the existing node so it stays the same object
                    // in the tree and its children remain attached.
                    this._mapper.Map<ViewNode, ViewNode>(nodeData, SelectedNode);
                    this._projectViews.Edit(viewMeta);

                    // Runs after the node's own edit is stored, so cascaded visibility changes are
                    // written as separate edits.
                    action?.Invoke();

                    //修改文档视图名
                    WeakReferenceMessenger.Default.Send(new ViewSettingChangedMessage(viewMeta));
                }
            }
            //重载视图
            this._messenger.Send(new ViewsConfigChangedMessage(ViewList));
        }

        /// <summary>
        /// 设置所有子节点的IsVisible并同步到文件
        /// </summary>
        /// <param name="node"></param>
        /// <param name="visible"></param>
        private void SetChildrenVisible(ViewNode node, bool visible)
        {
            // Excludes the node itself and any node that already has the target value. For
            // example, hiding a folder with three children, one already hidden, updates and stores
            // two nodes.
            var nodes = node.TraverseTree().Where(x => x.IsVisible != visible && x != node).ToList();

            //设置不同属性值的值
            if (nodes.Any())
            {
                // All changed nodes are persisted in a single Edit call; nothing is written when
                // none differ.
                nodes.ForEach(x => x.IsVisible = visible);
                //数据传输实体
                var viewMetas = this._mapper.Map<List<ViewMeta>>(nodes);
                //修改文件属性
                this._projectViews.Edit(viewMetas.ToArray());
            }
        }

        /// <summary>
        /// 设置所有祖宗节点的IsVisible并同步到文件
        /// </summary>
        /// <param name="node"></param>
        /// <param name="visible"></param>
        private void SetAncestorsVisible(ViewNode node, bool visible)
        {
            // Only ancestors whose visibility differs are changed and then stored in one batch.
            var nodes = node.GetAncestors().Where(x => x.IsVisible != visible && x != node)
                .Where(x => x != node).ToList();
            //设置不同属性值的值
            if (nodes.Any())
            {
                nodes.ForEach(x => x.IsVisible = visible);
                //数据传输实体
                var viewMetas = this._mapper.Map<List<ViewMeta>>(nodes);
                //修改文件属性
                this._projectViews.Edit(viewMetas.ToArray());
            }
        }

        /// <summary>
        /// 打开视图
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsSelectedView))]
        private void Open()
        {
            if (SelectedNode.Type != ViewMetaType.View)
            {
                return;
            }

            // The document is keyed by the mapped Id, so reopening an open view activates its
            // existing tab.
            var Meta = _mapper.Map<ViewMeta>(SelectedNode);
            OnOpenViewFrm(Meta);
        }

        /// <summary>
        /// 展开所有视图
        /// </summary>
        [RelayCommand]
        private void ExpandAll()
        {
            if (SelectedNode == null)
                return;
            // Applies to the selected node and its whole subtree, not to the entire tree.
            SelectedNode.TraverseTree().ForEach(x => x.IsExpand = true);
        }

        /// <summary>
        /// 折叠所有视图
        /// </summary>
        [RelayCommand]
        private void CollapseAll()
        {
            if (SelectedNode == null)
                return;
            SelectedNode.TraverseTree().ForEach(x => x.IsExpand = false);
        }

        #endregion 命令

        #region 事件

        /// <summary>
        /// Updates tree placement and ParentId first. It then stores the metadata for the nodes
        /// that SetChildrenOrder returns, so the new order is saved.
        /// </summary>
        private void OnViewNodeDropped(object recipient, ViewNodeDropMessage message)
        {
            var position = message.Position;
            var draggingNode = message.DragingNode;
            var droppedNode = message.DropedNode;

            switch (position)
            {
                case DragDropPosition.Above:
                case DragDropPosition.Below:
                    // Above or Below makes the dragged node a sibling of the drop target, taking
                    // the target's ParentId.
                    if (draggingNode.Parent != null && droppedNode.Parent != null)
                    {
                        draggingNode.Parent.RemoveNode(draggingNode);
                        droppedNode.Parent.AppendNode(draggingNode);
                        draggingNode.ParentId = droppedNode.ParentId;

                        var viewMetas = droppedNode.Parent.SetChildrenOrder(draggingNode, position, droppedNode);
                        _projectViews.Edit(_mapper.Map<ViewMeta[]>(viewMetas));
                    }

                    break;

                case DragDropPosition.Child:
                    if (draggingNode.Parent != null)
                    {
                        draggingNode.Parent.RemoveNode(draggingNode);
                        droppedNode.AppendNode(draggingNode);
                        // Dropping onto the synthetic root copies its null Id, which makes the
                        // node top-level when the tree is rebuilt.
                        draggingNode.ParentId = droppedNode.Id;

                        var viewMetas = droppedNode.SetChildrenOrder(draggingNode, DragDropPosition.Child, null);
                        _projectViews.Edit(_mapper.Map<ViewMeta[]>(viewMetas));
                    }

                    break;
            }

            // A visible view moved under a hidden folder makes its new ancestors visible, as a
            // visibility change in Setting does.
            if (draggingNode != null && draggingNode.Type == ViewMetaType.View && draggingNode.IsVisible)
            {
                SetAncestorsVisible(draggingNode, true);
            }
        }

        private void CreateNode(ViewMetaType type)
        {
            var newData = new ViewNode
            {
                Name = type == ViewMetaType.View ? "NewFile" : "NewFolder",
                Type = type,
                ParentId = SelectedNode?.Type == ViewMetaType.Folder ? SelectedNode.Id : null
            };

            // The true flag marks the dialog as creating a new node. ValidCanExecute is passed in
            // so the dialog can reject blank or duplicate names.
            var vm = new ViewConfigViewModel(newData, true, ValidCanExecute);
            new ViewConfigView() { DataContext = vm }.ShowDialog();

            if (vm.Result == true)
            {
                var meta = this._mapper.Map<ViewMeta>(vm.Data);
                // The node is stored first and then attached under the selected node.
                this._projectViews.Add(meta);
                SelectedNode?.AppendNode(vm.Data);
                if (vm.Data.Type == ViewMetaType.View)
                {
                    if (vm.Data.IsVisible)
                    {
                        SetAncestorsVisible(vm.Data, true);
                    }
                    // Mapped after the ancestor update, and the new view opens in an editor right
                    // away.
                    var Meta = _mapper.Map<ViewMeta>(vm.Data);
                    OnOpenViewFrm(Meta);
                }
            }
        }

        #endregion 事件

        #region 方法

        public void LoadNodes()
        {
            HasLoaded = false;
            // The tree is rebuilt from the store on every load; existing nodes are discarded.
            RootNodes.Clear();
            var viewMetas = _projectViews.Load();
            var viewTree = BuildTree(_mapper.Map<List<ViewNode>>(viewMetas));
            RootNodes.AddRange(viewTree);
            HasLoaded = true;
            _messenger.Send(new ViewsConfigChangedMessage(ViewList));
        }

        public void ClearNodes()
        {
            HasLoaded = false;
            RootNodes.Clear();
            this._projectViews.Clear();
            this._messenger.Send(new ViewsConfigChangedMessage(ViewList));
        }

        private IEnumerable<ViewNode> BuildTree(IEnumerable<ViewNode> nodes)
        {
            // Ids must be unique, because ToDictionary throws on a duplicate key.
            var viewNodeMaps = nodes.ToDictionary(x => x.Id);
            //顶层节点
            List<ViewNode> roots = new();
            foreach (var (k, node) in viewNodeMaps)
            {
                // A node is nested only if its parent Id is present among the loaded nodes. A node
                // with no parent or a missing parent becomes top-level. For example, Ids 1 (no
                // parent), 2 (parent 1) and 3 (parent 9, absent) give top-level nodes 1 and 3,
                // with 2 under 1.
                if (node.ParentId != null && viewNodeMaps.TryGetValue(node.ParentId.Value, out var parent))
                {
                    parent.AppendNode(node);
                    continue;
                }

                roots.Add(node);
            }

            // The synthetic root has a null Id and is never added to the project store.
            var root = new ViewNode { Name = this["ViewRootTitle"], Type = ViewMetaType.Root, Id = null };

            roots.ForEach(root.AppendNode);

            return new[] { root };
        }

        public (bool IsSucceed, string ErrorMessage) ValidCanExecute(ViewNode data, ViewNode parent)
        {
            // Only siblings of the same type are compared, so a folder and a view in the same
            // parent may share a name.
            var siblings = parent.Children.Where(x => x.Type == data.Type);
            switch (data.Type)
            {
                case ViewMetaType.Folder:
                    if (string.IsNullOrWhiteSpace(data.Name))
                    {
                        return (false, this["FolderNameCannotBeBlank"]);
                    }

                    // Skipping the node's own Id lets an edit keep its unchanged name; the
                    // comparison is case-sensitive.
                    if (siblings.Any(x => x.Id != data.Id && x.Name == data.Name))
                    {
                        return (false, this["FolderNameCannotRepeat"]);
                    }

                    break;

                case ViewMetaType.View:
                    if (string.IsNullOrWhiteSpace(data.Name))
                    {
                        return (false, this["ViewNameCannotBeBlank"]);
                    }

                    if (siblings.Any(x => x.Id != data.Id && x.Name == data.Name))
                    {
                        return (false, this["ViewNameCannotRepeat"]);
                    }

                    break;
            }

            // Node types other than Folder and View pass without checks.
            return (true, string.Empty);
        }

        public (bool IsSucceed, string ErrorMessage) ValidCanExecute(ViewNode data)
        {
            // Finds the parent by ParentId anywhere in the tree. A null ParentId resolves to the
            // synthetic root, matching how BuildTree places top-level nodes.
            var parent = data.ParentId != null
                ? RootNodes.TraverseTree().FirstOrDefault(x => x.Id == data.ParentId)
                : RootNodes.FirstOrDefault();
            return ValidCanExecute(data, parent);
        }

        /// <summary>
        /// 打开视图窗口
        /// </summary>
        /// <param name="Meta"></param>
        private void OnOpenViewFrm(ViewMeta Meta)
        {
            // An editor is created only when no document with this Id is open; otherwise the
            // existing document is activated.
            if (!DockManager.HasView(Meta.Id.ToString()))
            {
                var editor = EditorFactory.CreateEditor(Meta);
                DockManager.SwitchOrActiveWinform<IChildForm>(Meta.Id.ToString(), () => { return editor; }, Meta.Name);
            }
            else
            {
                DockManager.ActivateView(Meta.Id.ToString());
            }
        }

        /// <summary>
        /// 视图是否在WEB功能设置中使用
        /// </summary>
        /// <returns>若使用则返回true</returns>
        private bool VerifyViewNodeCitedForWeb(string viewId)
        {
            var isCited = false;
            //Project文件夹下的路径
            var configPath = Path.Combine(this.appData.CurrentProject.ProjectDir, ConfigFileRelativePath);
            this.webConfig.LoadConfigFileByJson(configPath);
            // The default view is checked only when IsLogin is false; when it is true the method
            // always returns false.
            if (!this.webConfig._WebSetting.IsLogin)
            {
                if (viewId.Equals(webConfig._WebSetting.DefaultView))
                {
                    isCited = true;
                }
                else
                {
                    var defaultView = webConfig._WebSetting.DefaultView;
                    // DefaultView is also compared after dropping its first character, so a stored
                    // value of "x5" matches view Id "5".
                    if (!string.IsNullOrEmpty(defaultView) && viewId.Equals(defaultView.Remove(0, 1)))
                    {
                        isCited = true;
                    }
                }
            }
            return isCited;
        }

        #endregion 方法
    }
}
