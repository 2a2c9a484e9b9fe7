using System.Reflection;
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
    /// Base of the commands. Its ExecuteCommand forwards to Execute and CanExecute. A command whose
    /// Execute carries [RelayCommand] gets its own ExecuteCommand with its own CanExecute rule; that
    /// one is what the command gives as IXvisualCommand and as ICommand.
    /// </summary>
    public abstract class CommandBase : IXvisualCommand
    {
        private IRelayCommand _baseCommand;
        private IRelayCommand _bindingCommand;

        public IRelayCommand ExecuteCommand => _baseCommand ??= new RelayCommand<object>(p => Execute(p), p => CanExecute(p));

        IRelayCommand IXvisualCommand.ExecuteCommand => _bindingCommand ??= FindBindingCommand();

        public abstract void Execute(object parameter = null);

        public virtual bool CanExecute(object parameter) => true;

        /// <summary>Makes the users of the command ask CanExecute again.</summary>
        public void RaiseCanExecuteChanged() => ((IXvisualCommand)this).ExecuteCommand.NotifyCanExecuteChanged();

        bool ICommand.CanExecute(object parameter) => ((IXvisualCommand)this).ExecuteCommand.CanExecute(parameter);

        void ICommand.Execute(object parameter) => ((IXvisualCommand)this).ExecuteCommand.Execute(parameter);

        event EventHandler ICommand.CanExecuteChanged
        {
            add => ((IXvisualCommand)this).ExecuteCommand.CanExecuteChanged += value;
            remove => ((IXvisualCommand)this).ExecuteCommand.CanExecuteChanged -= value;
        }

        /// <summary>The ExecuteCommand declared nearest to the command's own class.</summary>
        private IRelayCommand FindBindingCommand()
        {
            for (Type type = GetType(); type != typeof(CommandBase); type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(nameof(ExecuteCommand), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property?.GetValue(this) is IRelayCommand command)
                    return command;
            }
            return ExecuteCommand;
        }
    }
}
