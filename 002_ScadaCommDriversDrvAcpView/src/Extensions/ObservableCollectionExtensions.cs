// Replacement for Prism.Core's collection AddRange (not served here), which the view model uses to fill its lists.
using System.Collections.ObjectModel;

namespace Scada.Comm.Drivers.DrvAcp.View
{
    internal static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
