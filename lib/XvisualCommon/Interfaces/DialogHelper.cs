/*
 * Shows modal message dialogs over the main window. ShowYesNoCancel, and ShowInfo with an empty
 * button text, use the standard MessageBox; ShowConfrim and ShowInfo with a button text build a
 * plain WPF window in Show instead. Show makes one button per text and result pair, and a click
 * sets DialogResult, which closes the window and becomes the value ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace XvisualCommon.Interfaces
{
    /// <summary>
    /// Modal message dialogs over the main window.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>A message with one button; a blank button text gives the standard OK box.</summary>
        public static void ShowInfo(string msg, string title, string buttonText)
        {
            // Only null or empty falls back to the MessageBox; a text of spaces still builds the
            // custom window.
            if (string.IsNullOrEmpty(buttonText))
                MessageBox.Show(msg, title ?? "");
            else
                Show(msg, title, (buttonText, true));
        }

        /// <summary>True for Yes, false for No, null for Cancel.</summary>
        public static bool? ShowYesNoCancel(string msg, string title)
        {
            // The discard arm maps Cancel, and closing the box, which a YesNoCancel MessageBox
            // reports as Cancel, to null.
            return MessageBox.Show(msg, title ?? "", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) switch
            {
                MessageBoxResult.Yes => true,
                MessageBoxResult.No => false,
                _ => null
            };
        }

        /// <summary>True when the OK button is pressed; closing the dialog counts as cancel.</summary>
        public static bool ShowConfrim(string msg, string title, string okText, string cancelText)
        {
            // Only the OK button's true counts; the cancel button's false, or closing the window
            // without a button, gives false.
            return Show(msg, title, (okText, true), (cancelText, false)) == true;
        }

        private static bool? Show(string msg, string title, params (string text, bool result)[] buttons)
        {
            var window = new Window
            {
                Title = title ?? "",
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MinWidth = 300,
                MaxWidth = 600
            };
            // WPF refuses an owner window that has not been shown, so the dialog is owned only by
            // a visible main window, and is centred on the screen otherwise or when no application
            // object exists.
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var (text, result) in buttons)
            {
                // The true button becomes the default (Enter) and a false one the cancel button
                // (Esc), so in ShowConfrim Enter confirms and Esc cancels.
                var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = result, IsCancel = !result };
                // Setting DialogResult on a window opened with ShowDialog closes it, so no
                // explicit Close is needed.
                button.Click += (_, _) => window.DialogResult = result;
                buttonPanel.Children.Add(button);
            }

            var root = new StackPanel { Margin = new Thickness(16) };
            root.Children.Add(new TextBlock { Text = msg, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
            root.Children.Add(buttonPanel);
            window.Content = root;
            // Blocks until a button is clicked or the window is closed.
            return window.ShowDialog();
        }
    }
}
