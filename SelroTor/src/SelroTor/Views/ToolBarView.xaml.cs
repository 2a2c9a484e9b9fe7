using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using SelroTor.ViewModels;

namespace SelroTor.Views
{
    /// <summary>
    /// ToolBarView.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView(typeof(ToolBarViewModel))]
    public partial class ToolBarView
    {
        /// <summary>
        /// Paired with ToolBarViewModel through RegisterAsView; the tray declares no children in
        /// XAML.
        /// </summary>
        public ToolBarView()
        {
            InitializeComponent();
        }
        

    }
}
