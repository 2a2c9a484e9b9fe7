using System.Windows;
using System.Windows.Controls;

namespace SelroTor.Views.Dialogs
{
    /// <summary>
    /// IDEDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class IDEDialogView : UserControl
    {
        /// <summary>
        /// Has no RegisterAsView attribute and no code beyond initializing its XAML.
        /// </summary>
        public IDEDialogView()
        {
            InitializeComponent();
        }
    }
}
