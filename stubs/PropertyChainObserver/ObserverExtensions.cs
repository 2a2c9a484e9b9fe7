// Replacement for PropertyChainObserver (not served here): calls back on changes along a property chain or in a collection's items.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace PropertyChainObserver;

public static class ObserverExtensions
{
    /// <summary>
    /// Calls back with the chain's value once now and again on every PropertyChanged of any link
    /// (x => x.A.B: A on the source, B on the current A). When a link changes, the links after it are
    /// watched on their new owners; a null link gives null. Dispose stops the callbacks.
    /// </summary>
    public static IDisposable ObservePropertyChain<TSource, TValue>(this TSource source,
        Expression<Func<TSource, TValue>> chain, Action<object> onChanged)
    {
        var observer = new ChainObserver(source, Members(chain), onChanged);
        onChanged(observer.Value);
        return observer;
    }

    /// <summary>
    /// Calls back once now, on every change of the property (chain) in any item, and whenever items are
    /// added, removed or replaced; added items are watched, removed ones no longer.
    /// </summary>
    public static IDisposable ObserveCollectionItemProperty<T, TProperty>(this ObservableCollection<T> items,
        Expression<Func<T, TProperty>> property, Action onChanged)
    {
        var observer = new CollectionObserver<T>(items, Members(property), onChanged);
        onChanged();
        return observer;
    }

    private static MemberInfo[] Members(LambdaExpression lambda)
    {
        var members = new List<MemberInfo>();
        var body = lambda.Body;
        while (body is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert)
        {
            body = convert.Operand;
        }
        while (body is MemberExpression member)
        {
            members.Insert(0, member.Member);
            body = member.Expression;
            while (body is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } inner)
            {
                body = inner.Operand;
            }
        }
        if (body is not ParameterExpression || members.Count == 0)
        {
            throw new ArgumentException("The expression must be a chain of properties or fields of its parameter.", nameof(lambda));
        }
        return members.ToArray();
    }

    private static object Read(MemberInfo member, object owner) =>
        owner == null ? null : member is PropertyInfo p ? p.GetValue(owner) : ((FieldInfo)member).GetValue(owner);

    private sealed class ChainObserver : IDisposable
    {
        private readonly MemberInfo[] members;
        private readonly Action<object> onChanged;
        private readonly object[] owners;
        private readonly PropertyChangedEventHandler[] handlers;

        public ChainObserver(object source, MemberInfo[] members, Action<object> onChanged)
        {
            this.members = members;
            this.onChanged = onChanged;
            owners = new object[members.Length];
            handlers = new PropertyChangedEventHandler[members.Length];
            Attach(0, source);
        }

        public object Value => Read(members[^1], owners[^1]);

        private void Attach(int from, object owner)
        {
            for (int i = from; i < members.Length; i++)
            {
                Detach(i);
                owners[i] = owner;
                if (owner is INotifyPropertyChanged notifier)
                {
                    int level = i;
                    handlers[i] = (_, e) => OnPropertyChanged(level, e.PropertyName);
                    notifier.PropertyChanged += handlers[i];
                }
                owner = Read(members[i], owner);
            }
        }

        private void Detach(int i)
        {
            if (owners[i] is INotifyPropertyChanged notifier && handlers[i] != null)
            {
                notifier.PropertyChanged -= handlers[i];
            }
            owners[i] = null;
            handlers[i] = null;
        }

        private void OnPropertyChanged(int level, string propertyName)
        {
            // An empty name means that every property of the owner has changed.
            if (!string.IsNullOrEmpty(propertyName) && propertyName != members[level].Name)
            {
                return;
            }
            if (level + 1 < members.Length)
            {
                Attach(level + 1, Read(members[level], owners[level]));
            }
            onChanged(Value);
        }

        public void Dispose()
        {
            for (int i = 0; i < members.Length; i++)
            {
                Detach(i);
            }
        }
    }

    private sealed class CollectionObserver<T> : IDisposable
    {
        private readonly ObservableCollection<T> items;
        private readonly MemberInfo[] members;
        private readonly Action onChanged;
        private readonly List<(T item, ChainObserver observer)> watched = new();

        public CollectionObserver(ObservableCollection<T> items, MemberInfo[] members, Action onChanged)
        {
            this.items = items;
            this.members = members;
            this.onChanged = onChanged;
            WatchAll();
            items.CollectionChanged += OnCollectionChanged;
        }

        private void Watch(T item) => watched.Add((item, new ChainObserver(item, members, _ => onChanged())));

        private void WatchAll()
        {
            foreach (var item in items)
            {
                Watch(item);
            }
        }

        private void UnwatchAll()
        {
            watched.ForEach(x => x.observer.Dispose());
            watched.Clear();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UnwatchAll();
                WatchAll();
            }
            else
            {
                foreach (T item in e.OldItems ?? Array.Empty<T>())
                {
                    int index = watched.FindIndex(x => EqualityComparer<T>.Default.Equals(x.item, item));
                    if (index >= 0)
                    {
                        watched[index].observer.Dispose();
                        watched.RemoveAt(index);
                    }
                }
                foreach (T item in e.NewItems ?? Array.Empty<T>())
                {
                    Watch(item);
                }
            }
            onChanged();
        }

        public void Dispose()
        {
            items.CollectionChanged -= OnCollectionChanged;
            UnwatchAll();
        }
    }
}
