// Stand-in for the SCADA platform's configuration database table: rows keyed by their number, kept in a plain XML file.
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Scada.Data.Tables
{
    /// <summary>A table of the configuration database, whatever its row type.</summary>
    public interface IBaseTable
    {
        /// <summary>The short name, also the file name without extension.</summary>
        string Name { get; }
        string Title { get; }
        Type ItemType { get; }
        bool Modified { get; set; }
        /// <summary>Reads the rows from the file; a missing file gives an empty table.</summary>
        void Load(string fileName);
        void Save(string fileName);
        /// <summary>Gives a copy of the rows for editing in a grid.</summary>
        IBindingList CreateEditList();
        /// <summary>Puts the rows of an edited list in place of the table's rows.</summary>
        void ReplaceItems(IEnumerable items);
    }

    /// <summary>A table of rows of type T, keyed by the number that the key selector gives.</summary>
    public class BaseTable<T> : IBaseTable, IEnumerable<T> where T : class, new()
    {
        private readonly Func<T, int> getKey;

        public BaseTable(string name, string title, Func<T, int> getKey)
        {
            Name = name;
            Title = title;
            this.getKey = getKey;
        }

        public string Name { get; }
        public string Title { get; }
        public Type ItemType => typeof(T);
        public bool Modified { get; set; }
        public SortedDictionary<int, T> Items { get; } = new();

        public int GetPkValue(T item) => getKey(item);

        public T GetItem(int key) => Items.TryGetValue(key, out T item) ? item : null;

        /// <summary>Adds the row or replaces the row with the same key.</summary>
        public void AddItem(T item)
        {
            Items[getKey(item)] = item;
            Modified = true;
        }

        public bool RemoveItem(int key)
        {
            bool removed = Items.Remove(key);
            Modified |= removed;
            return removed;
        }

        public void Load(string fileName)
        {
            Items.Clear();

            if (File.Exists(fileName))
            {
                using FileStream stream = File.OpenRead(fileName);
                foreach (T item in (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream))
                {
                    Items[getKey(item)] = item;
                }
            }

            Modified = false;
        }

        public void Save(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(List<T>)).Serialize(stream, Items.Values.ToList());
            }

            Modified = false;
        }

        public IBindingList CreateEditList() => new BindingList<T>(Items.Values.ToList());

        public void ReplaceItems(IEnumerable items)
        {
            Items.Clear();

            foreach (T item in items)
            {
                Items[getKey(item)] = item;
            }

            Modified = true;
        }

        public IEnumerator<T> GetEnumerator() => Items.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
