/*
 * Opens a FrameworkElement's own context menu on a left mouse press, in addition to the usual
 * right click. OnAttached subscribes to PreviewMouseDown and OnDetaching unsubscribes, so the
 * handler runs only while the behavior is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HandyControl.Interactivity;

namespace ScadaAdminPresentationCommon.Attached
{
    public class LeftClickContextMenuBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left press whose routed source is the element itself counts, so presses that
            // originate on child elements pass through untouched.
            if (e.ChangedButton == MouseButton.Left &&
                e.LeftButton == MouseButtonState.Pressed &&
                e.Source == AssociatedObject)
            {
                var contextMenu = AssociatedObject.ContextMenu;
                if (contextMenu != null)
                {
                    contextMenu.IsOpen = true;
                    contextMenu.PlacementTarget = AssociatedObject;
                    // Marking the event handled stops the press from reaching later handlers once
                    // the menu is shown.
                    e.Handled = true;
                }
            }
        }
    }
}
