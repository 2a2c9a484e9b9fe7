using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using SelroTor.ViewModels.SystemConfig;

namespace SelroTor.Views.SystemConfig
{
    /// <summary>
    /// DataGridShowView.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView(typeof(DataGridShowViewModel))]
    public partial class DataGridShowView: UserControl
    {

        /// <summary>
        /// Paired with DataGridShowViewModel; the CheckComboBox selection event is wired in XAML to
        /// the handler below.
        /// </summary>
        public DataGridShowView()
        {
            InitializeComponent();
            
        }

        private void CheckComboBox_ItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            
        }
    }
}
