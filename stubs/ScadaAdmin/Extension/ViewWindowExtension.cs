// Stand-in for the SCADA platform's Administrator: the host window that shows a plug-in's view as a dialog.
using System.Windows;
using ScadaAdminPresentation.ViewModels.Interfaces;
using ScadaAdminPresentationCommon.EvaentArgs;
using ScadaAdminPresentationCommon.Interfaces;

namespace Scada.Admin.App.Extension
{
    public static class ViewWindowExtension
    {
        /// <summary>
        /// Shows the view in a modal window titled by its view model (ITitleVM) when no title is
        /// given; the view model closes it through ICloseEventVM and moves focus through
        /// IFocusRequester, which the view handles as IFocusHandler. The setting callback adjusts
        /// the window before it is shown.
        /// </summary>
        public static bool? ShowWindow(this FrameworkElement view, string title, Action<Window> setting = null)
        {
            object viewModel = view.DataContext;
            var window = new Window
            {
                Content = view,
                Title = string.IsNullOrEmpty(title) && viewModel is ITitleVM titleVM ? titleVM.Title : title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false
            };

            Window owner = System.Windows.Application.Current?.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            EventHandler onClose = (_, _) => window.Close();
            EventHandler<FocusRequestArgs> onFocus = (_, e) => (view as IFocusHandler)?.TryFocus(e.Target);
            var closeVM = viewModel as ICloseEventVM;
            var focusVM = viewModel as IFocusRequester;

            if (closeVM != null)
                closeVM.CloseEvent += onClose;
            if (focusVM != null)
                focusVM.FocusRequestEvent += onFocus;

            setting?.Invoke(window);

            try
            {
                return window.ShowDialog();
            }
            finally
            {
                if (closeVM != null)
                    closeVM.CloseEvent -= onClose;
                if (focusVM != null)
                    focusVM.FocusRequestEvent -= onFocus;
                window.Content = null;
            }
        }
    }
}
