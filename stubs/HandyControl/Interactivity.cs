// Replacement for HandyControl (not served here): Behavior<T> and Interaction.Behaviors, attach and detach only.
using System.Collections.Specialized;
using System.Windows;

namespace HandyControl.Interactivity
{
    /// <summary>
    /// A behavior is a Freezable kept in its element's behavior collection, so it inherits the
    /// element's DataContext and its properties can be bound.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        /// <summary>
        /// Behaviors reach an element through its attached collection. Setting the collection
        /// attaches every behavior in it to the element, and later additions and removals attach or
        /// detach through the collection's change event.
        /// </summary>
        private readonly Type associatedType;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectBase { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObjectBase)
                return;
            if (AssociatedObjectBase != null)
                throw new InvalidOperationException("The behavior is attached to another element.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"The behavior can only be attached to {associatedType.Name}.");

            WritePreamble();
            AssociatedObjectBase = dependencyObject;
            WritePostscript();
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObjectBase == null)
                return;
            OnDetaching();
            WritePreamble();
            AssociatedObjectBase = null;
            WritePostscript();
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected T AssociatedObject => (T)AssociatedObjectBase;
    }

    /// <summary>
    /// Behaviors of one element: those added before or after the element is known are attached to it.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject associatedObject;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            associatedObject = dependencyObject;
            foreach (Behavior behavior in this)
                behavior.Attach(dependencyObject);
        }

        internal void Detach()
        {
            foreach (Behavior behavior in this)
                behavior.Detach();
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear raises a Reset with no old items, so cleared behaviors stay attached here,
            // while the library detaches them from its own record of the items.
            if (e.OldItems != null)
            {
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            }

            if (associatedObject != null && e.NewItems != null)
            {
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(associatedObject);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

        /// <summary>
        /// Creates the element's collection on first use, as XAML reads it before adding items.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(d);
        }
    }
}
