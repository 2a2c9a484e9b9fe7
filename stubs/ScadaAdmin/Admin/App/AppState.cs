// Stand-in for the SCADA platform's Administrator state: the recent projects and the projects folder, kept in a plain XML file.
using System.IO;
using System.Xml.Linq;

namespace Scada.Admin.App.Code
{
    public class AppState
    {
        public const int MaxRecentCount = 10;

        public List<string> RecentProjects { get; } = new();

        /// <summary>The folder where projects are opened and created.</summary>
        public string ProjectDir { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Projects");

        /// <summary>Puts the project first in the recent list, and its parent folder as the projects folder.</summary>
        public void AddRecentProject(string fileName)
        {
            RecentProjects.RemoveAll(x => string.Equals(x, fileName, StringComparison.OrdinalIgnoreCase));
            RecentProjects.Insert(0, fileName);

            if (RecentProjects.Count > MaxRecentCount)
                RecentProjects.RemoveRange(MaxRecentCount, RecentProjects.Count - MaxRecentCount);

            ProjectDir = Path.GetDirectoryName(Path.GetDirectoryName(fileName)) ?? ProjectDir;
        }

        /// <summary>Reads the state; a missing file keeps the defaults.</summary>
        public bool Load(string fileName, out string errMsg)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    XElement rootElem = XDocument.Load(fileName).Root;
                    ProjectDir = (string)rootElem.Element("ProjectDir") ?? ProjectDir;
                    RecentProjects.Clear();
                    RecentProjects.AddRange(rootElem.Elements("RecentProject").Select(x => x.Value));
                }

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Error loading the application state: " + ex.Message;
                return false;
            }
        }

        public bool Save(string fileName, out string errMsg)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                new XDocument(new XElement("AppState",
                    new XElement("ProjectDir", ProjectDir),
                    RecentProjects.Select(x => new XElement("RecentProject", x)))).Save(fileName);
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Error saving the application state: " + ex.Message;
                return false;
            }
        }
    }
}
