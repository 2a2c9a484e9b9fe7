using XvisualCommon.AutoRegister.Attributes;
using SelroTor.ViewModels;

namespace SelroTor.Views
{
    /// <summary>
    /// TopMenuView.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView(typeof(TopMenuViewModel))]
    public partial class TopMenuView
    {
        /// <summary>
        /// Paired with TopMenuViewModel through RegisterAsView; the menu declares no items in XAML.
        /// </summary>
        public TopMenuView()
        {
            InitializeComponent();
        }
    }
}
