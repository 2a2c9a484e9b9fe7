namespace ScadaAdminPresentation.Views.ManagerTree.Views;

/// <summary>
/// ViewManangerView.xaml 的交互逻辑
/// </summary>
[RegisterAsView(typeof(ViewManagerViewModel))]
public partial class ViewManangerView : UserControl
{
    #region
    public static readonly DependencyProperty MouseTipsProperty =
            DependencyProperty.Register("MouseTips", typeof(string),
                typeof(ViewManangerView), new PropertyMetadata(string.Empty));

    public string MouseTips
    {
        get => (string)GetValue(MouseTipsProperty);
        set => SetValue(MouseTipsProperty, value);
    }

    private static Brush TopBrush;
    private static Brush BottomBrush;
    private static Brush OverBrush;
    private static Brush DefaultBrush;
    public static Dictionary<(ViewMetaType drag,ViewMetaType drop),
        Func<double, double, (Brush, DragDropPosition)>> ViewNodeDropResult;
    #endregion

    /// <summary>
    /// 初始化<see cref="ViewManangerView"/>类型的实例
    /// </summary>
    public ViewManangerView()
    {
        InitializeComponent();
    }

    #region
    static ViewManangerView()
    {
        // The hard stop at 0.1 draws a thin black line on the top tenth of the row rather than a
        // fade. BottomBrush reverses Start and End so the same line appears on the bottom edge.
        GradientStopCollection topGd = new GradientStopCollection();
        topGd.Add(new GradientStop(Colors.Black, 0));
        topGd.Add(new GradientStop(Colors.Black, 0.1));
        topGd.Add(new GradientStop(Colors.Transparent, 0.1));
        topGd.Add(new GradientStop(Colors.Transparent, 1));
        TopBrush = new LinearGradientBrush(topGd) { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) };
        //底部渐变刷
        GradientStopCollection bottomGd = new GradientStopCollection();
        bottomGd.Add(new GradientStop(Colors.Black, 0));
        bottomGd.Add(new GradientStop(Colors.Black, 0.1));
        bottomGd.Add(new GradientStop(Colors.Transparent, 0.1));
        bottomGd.Add(new GradientStop(Colors.Transparent, 1));
        BottomBrush = new LinearGradientBrush(bottomGd) { StartPoint = new Point(0, 1), EndPoint = new Point(0, 0) };
        //覆盖刷
        OverBrush = new SolidColorBrush(Color.FromArgb(100, 61, 201, 176));
        //默认刷
        DefaultBrush = new SolidColorBrush(Colors.Transparent);

        // Maps a (dragged type, target type) pair to a rule that turns the pointer's Y offset and
        // the row height into a highlight brush and a drop position. Any pair not listed is
        // refused, so a Folder can never be dropped onto a View and nothing can be dropped beside
        // Root.
        ViewNodeDropResult = new()
        {
            // 视图
            { (ViewMetaType.View, ViewMetaType.View), (y, h) => DragLocate(y, h, true, false) },
            { (ViewMetaType.View, ViewMetaType.Folder), (y, h) => DragLocate(y, h, false, true) },
            { (ViewMetaType.View, ViewMetaType.Root), (y, h) => DragLocate(y, h, false, true) },
            // 目录
            { (ViewMetaType.Folder, ViewMetaType.Folder), (y, h) => DragLocate(y, h, true, true) },
            { (ViewMetaType.Folder, ViewMetaType.Root), (y, h) => DragLocate(y, h, false, true) },
        };
    }

    /// <summary>
    /// HandledAround allows dropping above or below the target as a sibling, and HandledOn allows
    /// dropping into it. With both set on a 40px row, Y below 10 gives Above, Y above 30 gives
    /// Below, and anything between gives Child.
    /// </summary>
    private static (Brush, DragDropPosition) DragLocate(double y, double height, bool HandledAround, bool HandledOn)
    {
        (Brush, DragDropPosition) result = (DefaultBrush, DragDropPosition.Child);

        // When neither flag is set, the default of DefaultBrush with Child is returned.
        if (HandledAround && HandledOn)
        {
            // 在上面 / 在下面 / 覆盖
            if (y < height / 4)
                result = (TopBrush, DragDropPosition.Above);
            else if (y > height * 3 / 4)
                result = (BottomBrush, DragDropPosition.Below);
            else
                result = (OverBrush, DragDropPosition.Child);
        }
        else if (HandledAround)
        {
            // 环绕
            result = y < (height / 2) ? (TopBrush, DragDropPosition.Above) : (BottomBrush, DragDropPosition.Below);
        }
        else if (HandledOn)
        {
            result = (OverBrush, DragDropPosition.Child);
        }

        return result;
    }
    #endregion

    #region
    private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var tv = sender as TreeView;
        if (tv == null)
            return;

        var nodeToFind = e?.OriginalSource as FrameworkElement;
        if (nodeToFind == null)
            return;

        if (nodeToFind.DataContext is not ViewNode node)
            return;

        // The root node cannot be dragged.
        if (node.Type == ViewMetaType.Root)
            return;

        DataObject data = new DataObject(typeof(ViewNode), node);

        // DoDragDrop blocks until the drag finishes. DragOver, DragLeave and Drop run during this
        // call.
        DragDrop.DoDragDrop(tv, data, DragDropEffects.Move);
    }

    private void TreeViewItem_DragOver(object sender, DragEventArgs e)
    {
        e.Handled = true;
        var model = DataContext as ViewManagerViewModel;

        if (e.Data.GetData(typeof(ViewNode)) is not ViewNode dragNode)
            return;

        if (sender is not Border border)
            return;

        if (border.DataContext is not ViewNode dropNode)
            return;

        // Dropping a node onto itself or onto one of its own descendants would put a cycle in the
        // tree, so both are refused before the type rules are checked.
        if (dragNode == dropNode || dropNode.IsAncestorOf(dragNode))
        {
            border.Background = DefaultBrush;
            e.Effects = DragDropEffects.None;
            return;
        }

        if (!ViewNodeDropResult.TryGetValue((dragNode.Type, dropNode.Type),
            out Func<double, double, (Brush, DragDropPosition)> function))
        {
            border.Background = DefaultBrush;
            e.Effects = DragDropEffects.None;
            return;
        }

        var p = e.GetPosition(border);
        (Brush brush, DragDropPosition position) = function.Invoke(p.Y, border.ActualHeight);

        e.Effects = DragDropEffects.Move;

        border.Background = brush;

        // Above and Below insert the node beside the target, so the new parent is the target's parent.
        // Child puts the node inside the target itself.
        var validation = model.ValidCanExecute(dragNode,
            position is DragDropPosition.Child ? dropNode : dropNode.Parent);

        if (!validation.IsSucceed)
        {
            e.Effects = DragDropEffects.None;
            // The validation message is shown as the mouse tip and explains why the move is
            // blocked. It is cleared again on leave, on drop, and on the next valid hover.
            MouseTips = validation.ErrorMessage;
            return;
        }

        MouseTips = string.Empty;
    }

    private void TreeViewItem_DragLeave(object sender, DragEventArgs e)
    {
        e.Handled = true;
        MouseTips = string.Empty;

        var dragNode = e.Data.GetData(typeof(ViewNode)) as ViewNode;
        if (dragNode == null)
            return;

        if (sender is not Border border)
            return;

        if (border.DataContext is not ViewNode dropNode)
            return;

        border.Background = DefaultBrush;
    }

    private void Border_Drop(object sender, DragEventArgs e)
    {
        e.Handled = true;
        MouseTips = string.Empty;

        if (e.Data.GetData(typeof(ViewNode)) is not ViewNode dragNode)
            return;

        if (sender is not Border border)
            return;

        if (border.DataContext is not ViewNode dropNode)
            return;

        border.Background = DefaultBrush;

        // The same self, descendant and type checks run again here, because a drop can still
        // arrive after DragOver has set Effects to None. ValidCanExecute is not run again, so the
        // move still goes out when that check had failed.
        if (dragNode == dropNode || dropNode.IsAncestorOf(dragNode))
            return;

        if (!ViewNodeDropResult.TryGetValue((dragNode.Type, dropNode.Type), out Func<double, double, (Brush, DragDropPosition)> function))
            return;

        var p = e.GetPosition(border);
        (Brush brush, DragDropPosition position) = function.Invoke(p.Y, border.ActualHeight);

        // The view only reports the drop. A receiver of ViewNodeDropMessage performs the actual
        // move.
        WeakReferenceMessenger.Default.Send(new ViewNodeDropMessage(dragNode, dropNode, position));
    }
    #endregion

    /// <summary>
    /// Selects the item under the pointer before a context menu opens, so menu commands act on the
    /// clicked node rather than the previous selection.
    /// </summary>
    private void tv_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        (sender as TreeView).Focus();
        var item = FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject);
        if (item != null)
            item.IsSelected = true;
    }

    /// <summary>
    /// Walks up the visual tree starting from the element itself. It returns null if no T is found.
    /// </summary>
    private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
    {
        while (current != null)
        {
            var match = current as T;
            if (match != null)
                return match;
            current = VisualTreeHelper.GetParent(current);
        }

        return default(T);
    }
}
