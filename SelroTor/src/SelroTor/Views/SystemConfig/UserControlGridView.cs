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
    /// UserControlGridView.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView(typeof(UserControlGridViewModel))]
    public partial class UserControlGridView : UserControl
    {
        /// <summary>
        /// Paired with UserControlGridViewModel through RegisterAsView.
        /// </summary>
        public UserControlGridView()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// Walks up the visual tree and returns the first ancestor of type T, or child itself if it
        /// is a T. Returns null when child is null or no match exists.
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

        public void Save()
        {
        }
    }

    
}
