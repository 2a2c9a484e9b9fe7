using System.Windows.Controls;
using Scada.Admin.Extensions.ExtWebConfig.Forms;
using Scada.Admin.Interfaces;
using Scada.Forms;

namespace SelroTor.ViewModels;

public partial class DockManager
{
    /// <summary>
    /// Opens, or activates, the document of an explorer node: the application options and the
    /// users and roles tables as WPF views, other forms as WinForms documents built from the
    /// node's form arguments.
    /// </summary>
    public void OpenTreeNode(string title, string contentId, TreeNodeTag tag)
    {
        if (tag.FormType == typeof(FrmApplicationOptions) || tag.FormType == typeof(UserControl))
        {
            SwitchOrActiveWPF(contentId, () =>
            {
                var view = GetViewByPrism(title, contentId, tag);
                tag.ExistingForm = view;
                return view;
            }, title);
        }
        else if (typeof(IChildForm).IsAssignableFrom(tag.FormType))
        {
            SwitchOrActiveWinform(contentId, () => (IChildForm)Activator.CreateInstance(tag.FormType, tag.FormArgs), title);
        }
    }
}
