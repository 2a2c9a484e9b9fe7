using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace XvisualCommon.Commands
{
    /// <summary>
    /// A command of the program, found by key or by type through the command center.
    /// ExecuteCommand is what bindings and shortcuts invoke.
    /// </summary>
    public interface IXvisualCommand : ICommand
    {
        IRelayCommand ExecuteCommand { get; }
    }

    /// <summary>
    /// Base of the commands: ExecuteCommand forwards to Execute and CanExecute, and
    /// RaiseCanExecuteChanged makes its users ask CanExecute again.
    /// </summary>
    public abstract class CommandBase : IXvisualCommand
    {
        private RelayCommand<object> _baseExecuteCommand;

        public event EventHandler CanExecuteChanged;

        public IRelayCommand ExecuteCommand => _baseExecuteCommand ??= new RelayCommand<object>(p => Execute(p), p => CanExecute(p));

        public abstract void Execute(object parameter = null);

        public virtual bool CanExecute(object parameter) => true;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            _baseExecuteCommand?.NotifyCanExecuteChanged();
        }
    }
}
