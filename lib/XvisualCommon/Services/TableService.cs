using DataBaseStorage;
using Scada.Data.Tables;

namespace XvisualCommon.Services
{
    /// <summary>
    /// Reads, pages and changes one configuration table of the data context. Rows go out and come
    /// in as copies, so a screen's edits reach the table only when submitted.
    /// </summary>
    public abstract class TableService<T> where T : class, new()
    {
        /// <summary>Added rows are numbered from here on; lower numbers are the built-in rows.</summary>
        private const int FirstAddedId = 100;

        private List<T> _lastQuery = new();

        protected TableService(StaticDataContext dataContext)
        {
            DataContext = dataContext;
        }

        protected StaticDataContext DataContext { get; }

        protected abstract BaseTable<T> Table { get; }

        protected abstract T Copy(T row);

        protected abstract void SetId(T row, int id);

        protected abstract bool SameValues(T a, T b);

        /// <summary>Every row, ordered by number. It completes at once.</summary>
        public Task<List<T>> LoadAllAsync() => Task.FromResult(Table.Select(Copy).ToList());

        /// <summary>
        /// Removes, edits and adds the rows, then writes the table. Added rows are given the next
        /// free number (100 at least), whatever number they come with. It completes at once.
        /// </summary>
        public Task SubmitPageAsync(List<T> add, List<T> remove, List<T> update)
        {
            foreach (T row in remove)
                Table.RemoveItem(Table.GetPkValue(row));

            foreach (T row in update)
            {
                if (Table.GetItem(Table.GetPkValue(row)) != null)
                    Table.AddItem(Copy(row));
            }

            foreach (T row in add)
            {
                T item = Copy(row);
                SetId(item, Math.Max(FirstAddedId, Table.Items.Count > 0 ? Table.Items.Keys.Last() + 1 : 0));
                Table.AddItem(item);
            }

            DataContext.Save(Table);
            return Task.CompletedTask;
        }

        /// <summary>The stored rows of a page, in number order; they are kept for a later comparison.</summary>
        protected List<T> QueryPage(int skip, int take, Func<T, bool> filter)
        {
            _lastQuery = Table.Where(filter ?? (_ => true)).Skip(skip).Take(take).Select(Copy).ToList();
            return _lastQuery.Select(Copy).ToList();
        }

        /// <summary>True when the rows hold the same values, in the same order, as the last query.</summary>
        protected bool SameAsLastQuery(List<T> rows)
        {
            return rows.Count == _lastQuery.Count && rows.Zip(_lastQuery).All(p => SameValues(p.First, p.Second));
        }
    }
}
