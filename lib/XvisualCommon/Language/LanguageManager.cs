using System.Text.Json;
using DryIoc;
using XvisualCommon.Config;
using XvisualCommon.Providers;

namespace XvisualCommon.Language
{
    /// <summary>
    /// One dictionary of texts; a key it lacks reads as the key itself.
    /// </summary>
    public interface ILanguageDictionary
    {
        string this[string key] { get; }
    }

    public interface ILanguageManager
    {
        /// <summary>The named dictionary; an unknown name gives an empty one.</summary>
        ILanguageDictionary this[string dictName] { get; }

        string this[string dictName, string key] { get; }

        /// <summary>
        /// Loads every dictionary of the current culture and registers each in the container
        /// as ILanguageDictionary under its name.
        /// </summary>
        void LoadAllResources();
    }

    public class LanguageDictionary : ILanguageDictionary
    {
        private readonly Dictionary<string, string> _texts;

        public LanguageDictionary(string name, Dictionary<string, string> texts)
        {
            Name = name;
            _texts = texts;
        }

        public string Name { get; }

        public string this[string key] => key != null && _texts.TryGetValue(key, out var text) ? text : key;
    }

    /// <summary>
    /// Reads the dictionaries from Languages/&lt;language&gt;/&lt;dictionary name&gt;.json beside the program.
    /// The folder is chosen by the status provider's culture: the full name (e.g. "zh-CN"), then its
    /// language ("zh"), then the default language.
    /// </summary>
    public class LanguageManager : ILanguageManager
    {
        private readonly IContainer _container;
        private readonly IStatusProvider _statusProvider;
        private readonly Dictionary<string, LanguageDictionary> _dictionaries = new();

        public LanguageManager(IContainer container, IStatusProvider statusProvider)
        {
            _container = container;
            _statusProvider = statusProvider;
        }

        public ILanguageDictionary this[string dictName] =>
            _dictionaries.TryGetValue(dictName, out var dict) ? dict : new LanguageDictionary(dictName, new());

        public string this[string dictName, string key] => this[dictName][key];

        public void LoadAllResources()
        {
            _dictionaries.Clear();
            string dir = FindCultureDir(_statusProvider?.Culture);
            if (dir == null)
                return;

            foreach (string file in Directory.GetFiles(dir, "*.json"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                var texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new();
                _dictionaries[name] = new LanguageDictionary(name, texts);
            }

            foreach (var dict in _dictionaries.Values)
            {
                _container.RegisterInstance<ILanguageDictionary>(dict, IfAlreadyRegistered.Replace, serviceKey: dict.Name);
            }
        }

        private static string FindCultureDir(string culture)
        {
            string root = LanguageConfig.LanguagesDir;
            var names = new List<string>();
            if (!string.IsNullOrEmpty(culture))
            {
                names.Add(culture);
                names.Add(culture.Split('-')[0]);
            }
            names.Add(LanguageConfig.DefaultLanguage);
            return names.Select(n => Path.Combine(root, n)).FirstOrDefault(Directory.Exists);
        }
    }
}
