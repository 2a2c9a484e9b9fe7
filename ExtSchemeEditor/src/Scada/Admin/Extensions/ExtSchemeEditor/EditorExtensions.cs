namespace Scada.Admin.Extensions.ExtSchemeEditor
{
    /// <summary>
    /// Small helpers of the scheme editor.
    /// </summary>
    public static class EditorExtensions
    {
        /// <summary>
        /// Maps the items to a dictionary. With skipDuplicates the first item of a key wins, otherwise
        /// a repeated key throws.
        /// </summary>
        public static Dictionary<TKey, TValue> ToMapping<T, TKey, TValue>(this IEnumerable<T> items,
            Func<T, TKey> keySelector, Func<T, TValue> valueSelector, bool skipDuplicates) where TKey : notnull
        {
            var mapping = new Dictionary<TKey, TValue>();

            foreach (T item in items)
            {
                if (skipDuplicates)
                    mapping.TryAdd(keySelector(item), valueSelector(item));
                else
                    mapping.Add(keySelector(item), valueSelector(item));
            }

            return mapping;
        }

        /// <summary>
        /// Tells whether the two strings are equal, ignoring case if asked; two nulls are equal.
        /// </summary>
        public static bool StringComparison(this string? strA, string? strB, bool ignoreCase)
        {
            return string.Compare(strA, strB, ignoreCase) == 0;
        }
    }
}
