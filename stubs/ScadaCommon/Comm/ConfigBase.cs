// Stand-in for the SCADA platform's configuration base and storage (host code, not rebuilt): loads and saves a config file.
using Scada.Storages;

namespace Scada.Config
{
    /// <summary>A configuration that is reset to its defaults, then loaded from or saved to a file.</summary>
    public abstract class ConfigBase
    {
        protected ConfigBase()
        {
            SetToDefault();
        }

        protected abstract void SetToDefault();

        protected abstract void Load(TextReader reader);

        protected abstract void Save(TextWriter writer);

        public bool Load(string fileName, out string errMsg) =>
            DoLoad(() => new StreamReader(fileName), fileName, out errMsg);

        public bool Load(IStorage storage, string fileName, out string errMsg) =>
            DoLoad(() => storage.GetTextReader(fileName), fileName, out errMsg);

        public bool Save(string fileName, out string errMsg) =>
            DoSave(() => new StreamWriter(fileName), fileName, out errMsg);

        public bool Save(IStorage storage, string fileName, out string errMsg) =>
            DoSave(() => storage.GetTextWriter(fileName), fileName, out errMsg);

        private bool DoLoad(Func<TextReader> open, string fileName, out string errMsg)
        {
            SetToDefault();
            try
            {
                using TextReader reader = open();
                Load(reader);
                errMsg = null;
                return true;
            }
            catch (Exception ex)
            {
                errMsg = $"Error loading configuration {fileName}: {ex.Message}";
                return false;
            }
        }

        private bool DoSave(Func<TextWriter> open, string fileName, out string errMsg)
        {
            try
            {
                using TextWriter writer = open();
                Save(writer);
                errMsg = null;
                return true;
            }
            catch (Exception ex)
            {
                errMsg = $"Error saving configuration {fileName}: {ex.Message}";
                return false;
            }
        }
    }
}

namespace Scada.Storages
{
    /// <summary>Where the host keeps its configuration files.</summary>
    public interface IStorage
    {
        TextReader GetTextReader(string fileName);
        TextWriter GetTextWriter(string fileName);
    }

    /// <summary>A storage in a folder of the file system.</summary>
    public class FileStorage(string configDir) : IStorage
    {
        public TextReader GetTextReader(string fileName) => new StreamReader(Path.Combine(configDir, fileName));
        public TextWriter GetTextWriter(string fileName) => new StreamWriter(Path.Combine(configDir, fileName));
    }
}
