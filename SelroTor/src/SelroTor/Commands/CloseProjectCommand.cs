/*
 * Command under the key "CloseProject" that closes the current project and then shows the start
 * page. It watches IProjectCore.CurrentProject and keeps the generated ExecuteCommand enabled only
 * while a ScadaProject is open.
 */
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel;
using DryIoc;
using IContainer = DryIoc.IContainer;
using PropertyChainObserver;
using Scada.Admin.Project;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Extensions;
using XvisualCommon.Interfaces;

namespace SelroTor.Commands
{
    /// <summary>
    /// 关闭项目
    /// </summary>
    [RegisterAsCommand(Key = "CloseProject")]
    public partial class CloseProjectCommand : CommandBase
    {
        public bool CanCloseProject { get; set; }



        IProjectCore _projectCore;
        private readonly ICommandCenter _cmdCenter;
        private readonly IContainer _container;


        public CloseProjectCommand(IProjectCore projectCore, ICommandCenter cmdCenter, IContainer container)
        {
            this._projectCore = projectCore;
            this._cmdCenter = cmdCenter;
            this._container = container;


            // Runs on each CurrentProject change. A null value, or one that is not a ScadaProject,
            // disables the command, and NotifyCanExecuteChanged makes bound controls query
            // CanExecute again.
            _projectCore.ObservePropertyChain(x => x.CurrentProject, val =>
            {
                var prj = val as ScadaProject;
                CanCloseProject = prj != null;
                ExecuteCommand.NotifyCanExecuteChanged();
            });
        }


        /// <summary>
        /// The generated ExecuteCommand uses CanCloseProject as its CanExecute guard.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanCloseProject))]
        public override void Execute(object parameter = null)
        {
            _projectCore.CloseProject(out var cancel);
            // If a view refused to close, the project stays open and the start page is not shown.
            // The null-conditional call also skips the start page when that command is not
            // registered.
            if (!cancel)
            {
                _cmdCenter.GetOrDefaultCommand<ShowStartPageCommand>()?.Execute();
            }
        }
    }
}
