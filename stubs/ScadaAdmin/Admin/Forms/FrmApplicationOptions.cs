// Stand-in for the SCADA platform's web configuration extension form: the IDE uses its type only, to mark the application options node.
using System.Windows.Forms;

namespace Scada.Admin.Extensions.ExtWebConfig.Forms
{
    public class FrmApplicationOptions : Form
    {
    }
}
