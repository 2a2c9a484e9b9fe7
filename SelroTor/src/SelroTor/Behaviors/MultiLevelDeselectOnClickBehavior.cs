using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SelroTor.Behaviors {
    /// <summary>
    /// Clears a DataGrid's selection, after committing edits, when a mouse press lands outside its
    /// rows and cells. Acts only when attached to a DataGrid.
    /// </summary>
    public class MultiLevelDeselectOnClickBehavior : Behavior<Control> {
        // Keep track of handlers from ancestors so we can remove them on Detach.
        private readonly List<DependencyObject> _rootAncestors = new List<DependencyObject>();

        /// <summary>
        /// Ancestors are read once here; if the control is not yet in a tree, only the main window
        /// gets hooked.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();

            // Walk up the visual/logical tree and hook the Window and DockingManager
            // ancestors, so a click outside the DataGrid can be detected there.
            // 遍历 DataGrid 的视觉树和逻辑树,在 Window 和 DockingManager 上注册 PreviewMouseDown，以便点击 DataGrid 外的地方时清除 DataGrid 的选中状态。
            //视觉树: 用于 GetParent(e)
            //逻辑树: 用于 LogicalTreeHelper.GetParent(e)
            HashSet<DependencyObject> visitedAncestors = new HashSet<DependencyObject>();
            DependencyObject current = AssociatedObject;
            // Each step takes the visual parent and falls back to the logical one. The walk stops
            // when neither exists or a hooked ancestor comes round again.
            while (true) {
                DependencyObject parent = VisualTreeHelper.GetParent(current);
                if (parent == null) {
                    parent = LogicalTreeHelper.GetParent(current);
                    if (parent == null || visitedAncestors.Contains(parent)) {
                        break;
                    }
                    current = parent;
                }
                else {
                    current = parent;
                }
                if (current == null || visitedAncestors.Contains(current)) {
                    break;

                }
                // Matched by type name, so any type whose name contains DockingManager is hooked.
                if (current is Window || current.GetType().Name.Contains("DockingManager")) {  //当遍历到 Window 或 DockingManager 时挂接
                    if (!visitedAncestors.Contains(current)) {
                        _rootAncestors.Add(current);
                        HookAncestor(current);
                        visitedAncestors.Add(current);
                    }
                }
            }

            // Some hosts (WPF docking frameworks etc.) put the root window
            // outside the managed visual tree; also hook Application.Current.MainWindow.
            Window appMainWindow = Application.Current?.MainWindow;
            // Skipping an already hooked window keeps the handler from running twice per click.
            if (appMainWindow != null && !_rootAncestors.Contains(appMainWindow)) {
                appMainWindow.PreviewMouseDown += OnAncestorMouseDown;
                _rootAncestors.Add(appMainWindow);
            }
        }

        protected override void OnDetaching() {
            // Only UIElements were subscribed. Removing the handlers stops long-lived windows from
            // holding this behavior and its grid.
            foreach (var ancestor in _rootAncestors.OfType<UIElement>()) {
                ancestor.PreviewMouseDown -= OnAncestorMouseDown;
            }
            _rootAncestors.Clear();
            base.OnDetaching();
        }

        private void HookAncestor(DependencyObject ancestor) {
            // Hook PreviewMouseDown so the ancestor sees the event before
            // the inner elements.
            if (ancestor is UIElement uiElement) {
                uiElement.PreviewMouseDown += OnAncestorMouseDown;
            }
        }
        /// <summary>
        /// Tunnelling event, so this runs before the press reaches the grid, once per hooked
        /// ancestor on the route.
        /// </summary>
        private void OnAncestorMouseDown(object sender, MouseButtonEventArgs e) {
            // Where did the click land?
            var source = e.OriginalSource as DependencyObject;

            bool shouldDeselect = false;

            // 判断点击位置:
            // - 在 DataGrid 外: 清理
            // - 在 DataGrid 内但在 DataGridCell/Row 之外: 清理
            // - 在 DataGridCell/Row 内: 不清理
            if (!IsDescendantOf(source, AssociatedObject)) {
                // Clicked outside the DataGrid entirely.
                shouldDeselect = true;
            }
            else if (AssociatedObject is DataGrid) {
                // Inside the DataGrid but not on a cell/row (e.g. header,
                // scrollbar, empty space below rows).
                var cell = FindParent<DataGridCell>(source);
                var row = FindParent<DataGridRow>(source);
                if (cell == null && row == null) {
                    shouldDeselect = true;
                }
            }

            // 清除 DataGrid 选中样式
            if (shouldDeselect) {
                if (AssociatedObject is DataGrid dataGrid) {
                    // Commit the cell, then the row, before clearing the selection so pending
                    // edits are kept on the item.
                    dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                    dataGrid.CommitEdit();
                    dataGrid.SelectedItem = null;
                }
            }
        }

        // ========== Helpers ==========
        // Visual-tree or logical-tree ancestry walk.
        private bool IsDescendantOf(DependencyObject element, DependencyObject ancestor) {
            // A null start returns false, so a press whose source is not a DependencyObject counts
            // as outside.
            while (element != null) {
                if (element == ancestor) {
                    return true;
                }
                element = VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            }
            return false;
        }

        // Walk up from a (possibly null) child to the first ancestor of type T.
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject {
            // The child itself is checked first.
            DependencyObject parent = child;
            while (parent != null) {
                if (parent is T typed) {
                    return typed;
                }
                parent = VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
