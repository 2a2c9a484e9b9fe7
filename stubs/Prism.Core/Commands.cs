// Replacement for Prism.Core (not served here): DelegateCommand and DelegateCommand<T>.
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

    void ICommand.Execute(object parameter) => Execute(parameter);

    protected abstract bool CanExecute(object parameter);

    protected abstract void Execute(object parameter);
}

/// <summary>Runs the action; can run while the optional predicate says so (always without one).</summary>
public class DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null) : DelegateCommandBase
{
    public void Execute() => executeMethod();

    public bool CanExecute() => canExecuteMethod?.Invoke() ?? true;

    protected override bool CanExecute(object parameter) => CanExecute();

    protected override void Execute(object parameter) => Execute();
}

/// <summary>The same with a parameter of type T (null gives default(T)).</summary>
public class DelegateCommand<T>(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null) : DelegateCommandBase
{
    public void Execute(T parameter) => executeMethod(parameter);

    public bool CanExecute(T parameter) => canExecuteMethod?.Invoke(parameter) ?? true;

    protected override bool CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);

    protected override void Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);
}
