namespace XvisualCommon.Config
{
    /// <summary>
    /// Where the language dictionaries are, and the language used when the culture has none.
    /// </summary>
    public static class LanguageConfig
    {
        public static string LanguagesDir { get; } = Path.Combine(AppContext.BaseDirectory, "Languages");

        public static string DefaultLanguage { get; } = "en";
    }
}
