/*
 * Deploys an instance profile, but only while a project is open, by handing the work to the main
 * form's menu handler. The constructor subscribes to HasOpenedProject, stores the result in
 * _canExecute and raises a change notification, and CanExecute returns that stored value.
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
    [RegisterAsCommand(Key = "DeployProfile")]
    public class DeployProfileCommand : CommandBase
    {

        private readonly IProjectCore _projectCore;
        private readonly IContainer container;

        public DeployProfileCommand(IProjectCore projectCore, IContainer container)
        {
            _projectCore = projectCore;
            this.container = container;

            _projectCore.ObservePropertyChain(x => x.HasOpenedProject, x =>
            {
                _canExecute = x is true;
                RaiseCanExecuteChanged();
            });
        }

        private bool _canExecute;

        public override bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public override void Execute(object parameter = null)
        {
            // FrmMain is resolved from the container on every run, and its click handler gets a
            // null sender and null arguments.
            container.Resolve<FrmMain>().miDeployInstanceProfile_Click(null, null);
        }
    }
}
