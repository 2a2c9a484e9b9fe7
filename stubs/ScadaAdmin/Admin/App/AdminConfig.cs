// Stand-in for the SCADA platform's Administrator options: culture, extensions and custom option groups, kept in a plain XML file.
using System.IO;
using System.ComponentModel;
using System.Xml.Linq;
using Scada.Config;

namespace Scada.Admin.App.Code
{
    public class AdminConfig
    {
        /// <summary>The culture name, for example en-GB; empty means the system's.</summary>
        public string Culture { get; set; } = "";

        /// <summary>The codes of the extensions to load, each from the assembly of that name.</summary>
        public List<string> Extensions { get; } = new();

        /// <summary>Option groups for extensions, by group name.</summary>
        [Browsable(false)]
        public SortedList<string, OptionList> CustomOptions { get; } = new();

        /// <summary>
        /// Reads a file of the form &lt;AdminConfig&gt;&lt;Culture/&gt;&lt;Extension code="..."/&gt;
        /// &lt;Options name="..."&gt;&lt;Option name="..." value="..."/&gt;&lt;/Options&gt;&lt;/AdminConfig&gt;
        /// </summary>
        public bool Load(string fileName, out string errMsg)
        {
            try
            {
                XElement rootElem = XDocument.Load(fileName).Root;
                Culture = (string)rootElem.Element("Culture") ?? "";
                Extensions.Clear();
                Extensions.AddRange(rootElem.Elements("Extension").Select(x => (string)x.Attribute("code")));
                CustomOptions.Clear();

                foreach (XElement optionsElem in rootElem.Elements("Options"))
                {
                    var options = new OptionList();
                    foreach (XElement optionElem in optionsElem.Elements("Option"))
                    {
                        options[(string)optionElem.Attribute("name")] = (string)optionElem.Attribute("value");
                    }

                    CustomOptions[(string)optionsElem.Attribute("name")] = options;
                }

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Error loading the application options: " + ex.Message;
                return false;
            }
        }

        public bool Save(string fileName, out string errMsg)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                new XDocument(new XElement("AdminConfig",
                    new XElement("Culture", Culture),
                    Extensions.Select(x => new XElement("Extension", new XAttribute("code", x))),
                    CustomOptions.Select(g => new XElement("Options", new XAttribute("name", g.Key),
                        g.Value.Select(o => new XElement("Option", new XAttribute("name", o.Key), new XAttribute("value", o.Value))))))).Save(fileName);
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Error saving the application options: " + ex.Message;
                return false;
            }
        }
    }
}
