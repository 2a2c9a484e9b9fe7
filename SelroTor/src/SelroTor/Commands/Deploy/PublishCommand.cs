/*
 * Uploads the open project's configuration by calling the main form's upload menu handler, and is
 * enabled only while IProjectCore reports an opened project. A HasOpenedProject observer
 * registered in the constructor sets the flag, and CanExecute reads it back.
 */
using System.Linq.Expressions;
using DataBaseStorage;
using DryIoc;
using PropertyChainObserver;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;

namespace SelroTor.Commands.Deploy
{
    
    [RegisterAsCommand(Key = "Publish")]
    public class PublishCommand : CommandBase

    {
        private readonly IProjectCore _projectCore;
        private readonly IContainer container;
        private readonly StaticDataContext _dataContext;

        public PublishCommand(IProjectCore projectCore, IContainer container,StaticDataContext dataContext)
        {
            _projectCore = projectCore;
            this.container = container;
            _dataContext = dataContext;

            _projectCore.ObservePropertyChain(x => x.HasOpenedProject, x =>
            {
                _canExecute = x is true;
                RaiseCanExecuteChanged();
            });
        }

        public override void Execute(object parameter = null)
        {

            container.Resolve<FrmMain>().miDeployUploadConfig_Click(null, null);
        }

        /// <summary>
        /// The flag starts false and stays false until the observer reports true, so the command is
        /// disabled until a project has been opened.
        /// </summary>
        private bool _canExecute;

        public override bool CanExecute(object parameter)
        {
            return _canExecute;
        }
    }
}
