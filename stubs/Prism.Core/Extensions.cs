// Replacement for Prism.Core (not served here): the collection AddRange, and the namespaces the IDE imports.
namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        /// <summary>Adds the items one by one, so an observable collection raises one Add per item.</summary>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}

namespace Prism.Modularity
{
    /// <summary>Imported by the IDE; its modules are its own (XvisualCommon), so no Prism module is loaded here.</summary>
    public interface IModule { }
}

namespace Prism.Events
{
    /// <summary>Imported by the IDE, which sends its messages through CommunityToolkit's messenger instead.</summary>
    public interface IEventAggregator { }
}
