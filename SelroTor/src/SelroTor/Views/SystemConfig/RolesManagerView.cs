using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using SelroTor.ViewModels.SystemConfig;

namespace SelroTor.Views.SystemConfig
{
    /// <summary>
    /// RolesManagerView.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView(typeof(RolesManagerViewModel))]
    public partial class RolesManagerView : UserControl
    {
        /// <summary>
        /// Paired with RolesManagerViewModel through RegisterAsView.
        /// </summary>
        public RolesManagerView()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// Returns child itself or its nearest visual ancestor of type T. Returns null if child is
        /// null or the tree root is reached without a match.
        /// </summary>
        private static T? FindVisualParent<T>(DependencyObject? child) where T : DependencyObject
        {
            while (child != null && child is not T)
                child = VisualTreeHelper.GetParent(child);
            return child as T;
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }
    }
}
