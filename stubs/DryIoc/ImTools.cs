// Replacement for DryIoc (not served here): the two ImTools helpers the screens call.
namespace DryIoc.ImTools;

public static class ArrayTools
{
    /// <summary>The first item that matches, or the default when none does.</summary>
    public static T FindFirst<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        foreach (var item in source)
        {
            if (predicate(item))
            {
                return item;
            }
        }
        return default;
    }

    /// <summary>True for null or no items (a string is a sequence of chars).</summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
}
