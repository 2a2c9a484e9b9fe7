// Stand-in for the SCADA platform's project: a folder holding the project file, the configuration database and the views.
using System.IO;
using System.Xml.Linq;
using Scada.CustomDataExt.Interfaces;

namespace Scada.Admin.Project
{
    public class ScadaProject
    {
        /// <summary>The extension of project files.</summary>
        public const string FileExtension = ".xvproj";

        public ScadaProject()
        {
            SetFileName("");
        }

        /// <summary>The project file name without extension.</summary>
        public string Name { get; private set; } = "";
        public string Descr { get; set; } = "";
        public string FileName { get; private set; }
        public string ProjectDir { get; private set; }
        public ConfigDatabase ConfigDatabase { get; private set; }
        public IProjectViews Views { get; private set; }

        private void SetFileName(string fileName)
        {
            FileName = fileName;
            ProjectDir = Path.GetDirectoryName(fileName) ?? "";
            Name = Path.GetFileNameWithoutExtension(fileName);
            ConfigDatabase = new ConfigDatabase(Path.Combine(ProjectDir, "BaseXML"));
            Views = new ProjectViews(ProjectDir);
        }

        /// <summary>
        /// Reads the project file. The project's folders are set from the file name even when the
        /// file cannot be read.
        /// </summary>
        public bool Load(string fileName, out string errMsg)
        {
            SetFileName(Path.GetFullPath(fileName));

            try
            {
                XElement rootElem = XDocument.Load(FileName).Root;
                Descr = (string)rootElem.Element("Descr") ?? "";
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = $"Error loading the project {fileName}: {ex.Message}";
                return false;
            }
        }

        public bool Save(out string errMsg)
        {
            try
            {
                Directory.CreateDirectory(ProjectDir);
                new XDocument(new XElement("ScadaProject", new XElement("Descr", Descr))).Save(FileName);
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = $"Error saving the project {FileName}: {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// Creates the project folder named after the project in the location. With a template
        /// (a project file), the template's folder is copied and its project file takes the new
        /// name; without one, the project starts empty.
        /// </summary>
        public static bool Create(string name, string location, string template, out ScadaProject project, out string errMsg)
        {
            project = null;

            try
            {
                string projectDir = Path.GetFullPath(Path.Combine(location, name));
                if (Directory.Exists(projectDir) && Directory.EnumerateFileSystemEntries(projectDir).Any())
                {
                    errMsg = $"The folder {projectDir} already exists and is not empty.";
                    return false;
                }

                string fileName = Path.Combine(projectDir, name + FileExtension);
                Directory.CreateDirectory(projectDir);

                if (!string.IsNullOrEmpty(template))
                {
                    if (!File.Exists(template))
                    {
                        errMsg = $"The template {template} does not exist.";
                        return false;
                    }

                    string templateDir = Path.GetDirectoryName(Path.GetFullPath(template));
                    foreach (string srcFile in Directory.EnumerateFiles(templateDir, "*", SearchOption.AllDirectories))
                    {
                        string destFile = Path.GetFullPath(srcFile) == Path.GetFullPath(template)
                            ? fileName
                            : Path.Combine(projectDir, Path.GetRelativePath(templateDir, srcFile));
                        Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                        File.Copy(srcFile, destFile);
                    }
                }

                project = new ScadaProject();
                project.SetFileName(fileName);

                if (File.Exists(fileName) && !project.Load(fileName, out errMsg))
                    return false;

                return project.Save(out errMsg);
            }
            catch (Exception ex)
            {
                errMsg = $"Error creating the project {name}: {ex.Message}";
                return false;
            }
        }
    }

    /// <summary>Named by an alias of the IDE only.</summary>
    public class UserAccess
    {
    }
}
