/*
 * Connects the WinForms project tree to the WPF dock manager: after the view first loads, each
 * double-click on a node whose tag names a form type opens that node's document.
 */
using System.Windows;
using DryIoc;
using Scada.Forms;
using SelroTor.ViewModels;
using XvisualCommon.Interfaces;
using XvisualCommon.Misc;

namespace SelroTor.Views
{
    public partial class ProjectTreeView
    {
        private bool explorerAttached;

        /// <summary>
        /// From the first time the view is shown, a double-click on an explorer node opens its document.
        /// </summary>
        private void ProjectTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag keeps a later Loaded from adding a second handler, which would open each
            // node twice.
            if (!explorerAttached)
            {
                explorerAttached = true;
                frmMain.ProjectTree.NodeMouseDoubleClick += ProjectTree_NodeMouseDoubleClick;
            }
        }

        private void ProjectTree_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag is TreeNodeTag { FormType: not null } tag &&
                IOCHelper.Container.Resolve<IDockManager>() is DockManager dockManager)
            {
                // The full path is the content key, so nodes with the same text under different
                // parents get separate tabs.
                dockManager.OpenTreeNode(e.Node.Text, e.Node.FullPath, tag);
            }
        }
    }
}
