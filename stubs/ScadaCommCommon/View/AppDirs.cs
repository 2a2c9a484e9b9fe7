// Stand-in for the SCADA platform's application folders (host code, not rebuilt): where the configuration files are.
namespace Scada.Comm
{
    public class AppDirs
    {
        public string ConfigDir { get; set; }
    }
}
