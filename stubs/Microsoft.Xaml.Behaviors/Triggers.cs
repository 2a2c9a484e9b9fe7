// Replacement for Microsoft.Xaml.Behaviors.Wpf (not served here): EventTrigger and InvokeCommandAction.
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// An EventTrigger hooks its named event by reflection when attached. On each raise, it passes the
/// event args to every action in its Actions collection, which attaches along with the trigger.
/// </summary>
[ContentProperty("Actions")]
public abstract class TriggerBase : Freezable, IAttachedObject
{
    private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
        "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

    public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

    protected TriggerBase() => SetValue(ActionsPropertyKey, new TriggerActionCollection());

    public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

    public DependencyObject AssociatedObject { get; private set; }

    public void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = dependencyObject;
        Actions.Attach(dependencyObject);
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        Actions.Detach();
        AssociatedObject = null;
    }

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }

    protected void InvokeActions(object parameter)
    {
        foreach (var action in Actions)
        {
            action.CallInvoke(parameter);
        }
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

/// <summary>Runs its actions, with the event args, whenever the element raises the named event (Loaded by default).</summary>
public class EventTrigger : TriggerBase
{
    private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
    private EventInfo eventInfo;
    private Delegate handler;

    public string EventName { get; set; } = "Loaded";

    protected override void OnAttached()
    {
        eventInfo = AssociatedObject.GetType().GetEvent(EventName)
            ?? throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event {EventName}.");
        handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod);
        eventInfo.AddEventHandler(AssociatedObject, handler);
    }

    protected override void OnDetaching()
    {
        eventInfo?.RemoveEventHandler(AssociatedObject, handler);
        eventInfo = null;
    }

    private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
}

public abstract class TriggerAction : Freezable, IAttachedObject
{
    public DependencyObject AssociatedObject { get; private set; }

    public void Attach(DependencyObject dependencyObject) => AssociatedObject = dependencyObject;

    public void Detach() => AssociatedObject = null;

    /// <summary>
    /// Always invokes here; the library's TriggerAction skips an action whose IsEnabled is false, a
    /// property this stub lacks.
    /// </summary>
    internal void CallInvoke(object parameter) => Invoke(parameter);

    protected abstract void Invoke(object parameter);

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

/// <summary>Executes the command when it can: with CommandParameter if set, else with the event args when
/// PassEventArgsToCommand is true, else with null.</summary>
public sealed class InvokeCommandAction : TriggerAction
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool PassEventArgsToCommand { get; set; }

    /// <summary>
    /// Runs even when not attached, and has no CommandName or event-args converter; the library's
    /// InvokeCommandAction does nothing while its AssociatedObject is null.
    /// </summary>
    protected override void Invoke(object parameter)
    {
        var argument = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
        if (Command?.CanExecute(argument) == true)
        {
            Command.Execute(argument);
        }
    }
}
