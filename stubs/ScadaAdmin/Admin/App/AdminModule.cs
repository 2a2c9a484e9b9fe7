// Stand-in for the SCADA platform's Administrator module: the main form and the start page that it lends the IDE.
using DryIoc;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister;

namespace Scada.Admin.App
{
    /// <summary>
    /// Registers the Administrator's main form, one for the program, and its start page, a new one
    /// each time the page is opened.
    /// </summary>
    public class AdminModule : IXvisualModule
    {
        public void Loaded(IContainer container)
        {
            container.Register<FrmMain>(Reuse.Singleton);
            container.Register<FrmStartPage>(Reuse.Transient);
        }
    }
}
