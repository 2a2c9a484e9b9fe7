// Replacement for Microsoft.Xaml.Behaviors.Wpf (not served here): the attached Behaviors and Triggers collections.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Each element's collection is made and attached on first read. From then on, every change
/// detaches items gone from it and attaches items new to it.
/// </summary>
public interface IAttachedObject
{
    DependencyObject AssociatedObject { get; }
    void Attach(DependencyObject dependencyObject);
    void Detach();
}

/// <summary>Each element gets its collections on first read, attached to it; their items attach as they are added.</summary>
public static class Interaction
{
    private static readonly DependencyProperty BehaviorsProperty =
        DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));
    private static readonly DependencyProperty TriggersProperty =
        DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

    public static BehaviorCollection GetBehaviors(DependencyObject obj) => Get(obj, BehaviorsProperty, () => new BehaviorCollection());

    public static TriggerCollection GetTriggers(DependencyObject obj) => Get(obj, TriggersProperty, () => new TriggerCollection());

    private static T Get<T>(DependencyObject obj, DependencyProperty property, Func<T> create) where T : IAttachedObject
    {
        if (obj.GetValue(property) is not T collection)
        {
            collection = create();
            obj.SetValue(property, collection);
            collection.Attach(obj);
        }
        return collection;
    }
}

/// <summary>A freezable collection (so bindings inside see the element's DataContext) that attaches its items
/// to the element it is attached to, and detaches the ones removed.</summary>
public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
{
    private readonly List<T> attached = new();

    internal AttachableCollection() => ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (_, _) => Sync();

    public DependencyObject AssociatedObject { get; private set; }

    /// <summary>
    /// Takes a new element without detaching items already attached; the library's collection
    /// throws if attached to a second element.
    /// </summary>
    public void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = dependencyObject;
        Sync();
    }

    public void Detach()
    {
        attached.ForEach(item => item.Detach());
        attached.Clear();
        AssociatedObject = null;
    }

    private void Sync()
    {
        if (AssociatedObject == null)
        {
            return;
        }
        foreach (var item in attached.Except(this).ToList())
        {
            item.Detach();
            attached.Remove(item);
        }
        foreach (var item in this.Except(attached).ToList())
        {
            item.Attach(AssociatedObject);
            attached.Add(item);
        }
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType(), true);
}

public sealed class BehaviorCollection : AttachableCollection<Behavior> { }

public sealed class TriggerCollection : AttachableCollection<TriggerBase> { }

public sealed class TriggerActionCollection : AttachableCollection<TriggerAction> { }
