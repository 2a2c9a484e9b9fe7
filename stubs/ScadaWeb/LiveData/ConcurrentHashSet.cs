// Stand-in for the SCADA platform's concurrent set (host code, not rebuilt): a thread-safe set of items.
using System.Collections;
using System.Collections.Concurrent;

namespace Scada.Extension
{
    public class ConcurrentHashSet<T> : IEnumerable<T> where T : notnull
    {
        private readonly ConcurrentDictionary<T, byte> items = new();

        public bool IsEmpty => items.IsEmpty;

        public bool Add(T item) => items.TryAdd(item, 0);

        public bool Remove(T item) => items.TryRemove(item, out _);

        public IEnumerator<T> GetEnumerator() => items.Keys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
