namespace WebViewMessageHandler.Models
{
    /// <summary>
    /// An item posted to the page as its id and its name, e.g. a role.
    /// </summary>
    public class IdNamePair<TId, TName>(TId id, TName name)
    {
        public TId Id { get; set; } = id;
        public TName Name { get; set; } = name;
    }

    /// <summary>
    /// Two mappings posted to the page together, e.g. the data type names and the channel type names.
    /// </summary>
    public class MappingPair<TFirst, TSecond>(TFirst first, TSecond second)
    {
        public TFirst First { get; set; } = first;
        public TSecond Second { get; set; } = second;
    }
}
