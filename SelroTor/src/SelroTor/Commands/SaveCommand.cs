/*
 * Saves the active pane and is enabled only while that pane reports unsaved changes. An observer
 * on the ActivePane.IsModified chain refreshes _canSave.
 */
using System.Linq.Expressions;
using PropertyChainObserver;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using SelroTor.ViewModels;

namespace SelroTor.Commands
{
    [RegisterAsCommand(Key = "Save", Shortcut = "Ctrl+S")]
    public class SaveCommand : CommandBase
    {

        private readonly DockManager _dockManager;
        private bool _canSave;
        public SaveCommand(DockManager dockManager)
        {
            _dockManager = dockManager;
            dockManager.ObservePropertyChain(x => x.ActivePane.IsModified, val =>
            {
                // Any value other than true, null included, disables the command.
                _canSave = val is true;
                RaiseCanExecuteChanged();
            });

        }

        public override void Execute(object parameter = null)
        {
            _dockManager.ActivePane.Save();
        }

        public override bool CanExecute(object parameter)
        {
            return _canSave;
        }
    }
}
