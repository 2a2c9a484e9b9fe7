using Scada.Admin.App.Forms;
using Scada.Admin.App.Tools;
using System.Windows;
using System.Windows.Controls;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Providers;

namespace SelroTor.Views
{
    /// <summary>
    /// ProjectTreeView.xaml 的交互逻辑
    /// </summary>
    [RegisterAsView]
    public partial class ProjectTreeView : UserControl
    {
        private readonly FrmMain frmMain;
        public ProjectTreeView(FrmMain frmMain)
        {
            this.frmMain = frmMain;
            InitializeComponent();
            // Displays the ProjectTree owned by the injected FrmMain rather than creating a tree
            // of its own.
            host.Content = frmMain.ProjectTree;



        }
    }
}
