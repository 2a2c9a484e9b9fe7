// Stand-in for the SCADA platform's localization: the culture, and phrase dictionaries read from a plain XML file.
using System.Globalization;
using System.Xml.Linq;

namespace Scada.Lang
{
    public static partial class Locale
    {
        private static readonly Dictionary<string, Dictionary<string, string>> dictionaries = new();

        /// <summary>The culture of the user interface.</summary>
        public static CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

        /// <summary>Sets the culture by name; an empty or unknown name keeps the current one.</summary>
        public static void SetCulture(string cultureName)
        {
            try
            {
                if (!string.IsNullOrEmpty(cultureName))
                    Culture = CultureInfo.GetCultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
            }
        }

        /// <summary>
        /// Loads the dictionaries of a file of the form
        /// &lt;Dictionaries&gt;&lt;Dictionary key="..."&gt;&lt;Phrase key="..."&gt;text&lt;/Phrase&gt;...
        /// </summary>
        public static bool LoadDictionaries(string fileName, out string errMsg)
        {
            try
            {
                foreach (XElement dictElem in XDocument.Load(fileName).Root.Elements("Dictionary"))
                {
                    string dictKey = (string)dictElem.Attribute("key");
                    if (!dictionaries.TryGetValue(dictKey, out Dictionary<string, string> dict))
                        dictionaries[dictKey] = dict = new Dictionary<string, string>();

                    foreach (XElement phraseElem in dictElem.Elements("Phrase"))
                    {
                        dict[(string)phraseElem.Attribute("key")] = phraseElem.Value;
                    }
                }

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Error loading dictionaries from " + fileName + ": " + ex.Message;
                return false;
            }
        }

        public static bool TryGetDictionary(string dictKey, out IReadOnlyDictionary<string, string> dict)
        {
            bool found = dictionaries.TryGetValue(dictKey, out Dictionary<string, string> d);
            dict = d;
            return found;
        }

        /// <summary>Gets a phrase; a phrase that is not loaded is given as its key.</summary>
        public static string Get(string dictKey, string phraseKey)
        {
            return dictionaries.TryGetValue(dictKey, out Dictionary<string, string> dict) &&
                dict.TryGetValue(phraseKey, out string phrase) ? phrase : phraseKey;
        }
    }

    public static partial class CommonPhrases
    {
        public static string UnhandledException { get; set; } = "Unhandled exception";
    }
}
