// Replacement for Microsoft.Xaml.Behaviors.Wpf (not served here): Behavior and Behavior<T>.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Attach checks only the type here; the library's Attach ignores a repeat and throws when attached
/// elsewhere.
/// </summary>
public abstract class Behavior : Freezable, IAttachedObject
{
    private readonly Type associatedType;

    internal Behavior(Type associatedType) => this.associatedType = associatedType;

    protected DependencyObject AssociatedObject { get; private set; }

    DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

    public void Attach(DependencyObject dependencyObject)
    {
        if (!associatedType.IsInstanceOfType(dependencyObject))
        {
            throw new InvalidOperationException($"{GetType().Name} attaches only to a {associatedType.Name}.");
        }
        AssociatedObject = dependencyObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected Behavior() : base(typeof(T)) { }

    protected new T AssociatedObject => (T)base.AssociatedObject;
}
