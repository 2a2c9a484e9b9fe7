using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using AvalonDock;
using CommunityToolkit.Mvvm.Messaging;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using SelroTor.Commands.ViewModel;
using SelroTor.ViewModels;

namespace SelroTor.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView(typeof(MainWindowViewModel))]
    public partial class MainWindow : Window
    {
        private readonly IMessenger _messenger;
        private readonly ICommandCenter _commandCenter;

        public MainWindow(IMessenger messenger, ICommandCenter commandCenter)
        {
            _messenger = messenger;
            _commandCenter = commandCenter;
            InitializeComponent();
            Icon = new BitmapImage(new Uri("pack://application:,,,/favicon.ico"));
            // The margin is recomputed on every state change, so both maximizing and restoring
            // reset it.
            StateChanged += UpdatePadding;
        }

        /// <summary>
        /// When maximized, the bottom margin is the screen height outside the working area,
        /// converted from device pixels to DIPs. For example, a 60 px taskbar at 150% scale gives
        /// 40.
        /// </summary>
        private void UpdatePadding(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                int taskBarHeight = screen.Bounds.Height - screen.WorkingArea.Height;
                double dpiScale = GetDpiScale();
                double bottom = taskBarHeight / dpiScale;
                MainRoot.Margin = new Thickness(0, 0, 0, bottom);
                return;
            }
            MainRoot.Margin = new Thickness(0);
        }

        /// <summary>
        /// Vertical device scale factor; it falls back to 1 when the window has no presentation
        /// source yet.
        /// </summary>
        private double GetDpiScale()
        {
            var source = PresentationSource.FromVisual(this);
            return source?.CompositionTarget?.TransformToDevice.M22 ?? 1d;
        }

        private void DockingManager_AnchorableClosed(object sender, AnchorableClosedEventArgs e)
        {
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs ExitCommand from the command center instead of calling Close on the
            // window.
            _commandCenter.GetCommand<ExitCommand>().Execute(null);
        }

        /// <summary>
        /// The title buttons go through SystemCommands, so the window changes state normally and
        /// StateChanged still fires.
        /// </summary>
        private void norml_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void max_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void min_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }
    }
}
