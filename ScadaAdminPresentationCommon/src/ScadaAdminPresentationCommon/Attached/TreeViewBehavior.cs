/*
 * Gives a TreeView a bindable, two-way SelectedItem, since the control's own SelectedItem is
 * read-only. Selections made in the tree flow out through TreeView_SelectedItemChanged, and values
 * set from outside flow in through OnSelectedItemChanged, which searches for the matching
 * TreeViewItem container and selects it.
 */
using HandyControl.Interactivity;
using System.Windows;
using System.Windows.Controls;

namespace ScadaAdminPresentationCommon.Attached
{
    public class TreeViewBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(
            nameof(SelectedItem),
            typeof(object),
            typeof(TreeViewBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TreeViewBehavior behavior && behavior.AssociatedObject != null)
            {
                behavior.UpdateTreeViewSelectedItem();
            }
        }

        private void UpdateTreeViewSelectedItem()
        {
            var treeView = AssociatedObject;

            // 防止无线循环更新
            if (treeView.SelectedItem != SelectedItem)
            {
                // The tree's handler is detached while selecting, so setting IsSelected does not
                // write back into SelectedItem mid-update; it is reattached afterwards.
                treeView.SelectedItemChanged -= TreeView_SelectedItemChanged;

                var item = FindTreeViewItem(treeView, SelectedItem);

                // If no generated container matches, for example a null value or a node inside a
                // branch whose containers were never created, the tree's selection is left
                // unchanged.
                if (item != null)
                {
                    item.IsSelected = true;
                }

                treeView.SelectedItemChanged += TreeView_SelectedItemChanged;
            }
        }

        private TreeViewItem FindTreeViewItem(ItemsControl parent, object item)
        {
            if (parent == null || item == null)
            {
                return null;
            }

            for (int i = 0; i < parent.Items.Count; i++)
            {
                var container = parent.ItemContainerGenerator.ContainerFromItem(parent.Items[i]) as TreeViewItem;
                if (container != null)
                {
                    // Both sides are typed object, so this is a reference comparison, not Equals.
                    if (parent.Items[i] == item)
                    {
                        return container;
                    }

                    // Searches depth-first, descending into each generated child container before
                    // moving to the next sibling.
                    TreeViewItem found = FindTreeViewItem(container, item);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedItemChanged += TreeView_SelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectedItemChanged -= TreeView_SelectedItemChanged;
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Writing the property also triggers OnSelectedItemChanged, but the tree already holds
            // this item, so UpdateTreeViewSelectedItem does nothing.
            SelectedItem = e.NewValue;
        }
    }
}
