/*
 * Shows the remote instance status through the main form's status menu handler, enabled only while
 * a project is open. Each change of HasOpenedProject rewrites _canExecute and raises a change
 * notification, and CanExecute returns the stored value without asking IProjectCore again.
 */
using System.Linq.Expressions;
using DryIoc;
using PropertyChainObserver;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;

namespace SelroTor.Commands.Deploy
{
    [RegisterAsCommand(Key = "RemoteStatus")]
    public class RemoteStatusCommand : CommandBase
    {
        private readonly IProjectCore _projectCore;
        private readonly IContainer container;

        public RemoteStatusCommand(IProjectCore projectCore, IContainer container)
        {
            _projectCore = projectCore;
            this.container = container;

            _projectCore.ObservePropertyChain(x => x.HasOpenedProject, x =>
            {
                _canExecute = x is true;
                RaiseCanExecuteChanged();
            });
        }

        public override void Execute(object parameter = null)
        {
            // The main form is taken from the container on every run instead of being kept in a
            // field.
            container.Resolve<FrmMain>().miDeployInstanceStatus_Click(null, null);
        }

        private bool _canExecute;

        public override bool CanExecute(object parameter)
        {
            return _canExecute;
        }
    }
}
