// Stand-in for the SCADA platform's web application options: read from and written to a plain JSON file.
using System.Text.Json;

namespace Scada.Web
{
    /// <summary>The web options that the view manager checks before a view is removed.</summary>
    public class WebSetting
    {
        /// <summary>Whether the web application asks users to log in.</summary>
        public bool IsLogin { get; set; }
        /// <summary>The view shown first when no login is asked, as a Guid or "/" and a Guid.</summary>
        public string DefaultView { get; set; } = "";
    }

    public class WebConfig
    {
        /// <summary>The file name used when the path given names a folder.</summary>
        public const string DefaultFileName = "WebConfig.json";

        public WebSetting _WebSetting { get; set; } = new();

        /// <summary>A path without extension names the folder that holds the file.</summary>
        public static string GetFileName(string path) => Path.HasExtension(path) ? path : Path.Combine(path, DefaultFileName);

        /// <summary>Loads the options; a missing or unreadable file gives the default options.</summary>
        public bool LoadConfigFileByJson(string path)
        {
            _WebSetting = new WebSetting();

            try
            {
                string fileName = GetFileName(path);
                if (!File.Exists(fileName))
                    return false;

                _WebSetting = JsonSerializer.Deserialize<WebSetting>(File.ReadAllText(fileName)) ?? new WebSetting();
                return true;
            }
            catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void SaveConfigFileByJson(string path)
        {
            string fileName = GetFileName(path);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllText(fileName, JsonSerializer.Serialize(_WebSetting, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
