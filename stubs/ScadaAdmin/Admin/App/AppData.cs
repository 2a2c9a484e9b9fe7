// Stand-in for the SCADA platform's Administrator application data: its folders, options, state, error log, open project and extensions.
using System.IO;
using System.Reflection;
using Scada.Admin.App.Forms;
using Scada.Admin.Extensions;
using Scada.Admin.Project;
using Scada.Lang;
using Scada.Log;

namespace Scada.Admin.App.Code
{
    public class AppData : IAdminContext
    {
        private readonly List<ExtensionLogic> extensions = new();

        public string ExeDir { get; private set; } = "";
        public string ConfigDir => Path.Combine(ExeDir, "Config");
        public string LangDir => Path.Combine(ExeDir, "Lang");
        public string TemplateDir => Path.Combine(ExeDir, "Templates");
        public string ConfigFileName => Path.Combine(ConfigDir, "ScadaAdminConfig.xml");
        public string StateFileName => Path.Combine(ConfigDir, "ScadaAdminState.xml");

        public AdminConfig AppConfig { get; } = new();
        public AppState State { get; } = new();
        public ILog ErrLog { get; private set; } = new ConsoleLog();
        public string Culture => Locale.Culture.Name;
        public ScadaProject CurrentProject { get; set; }
        public FrmMain MainForm { get; set; }

        /// <summary>Sets the folders and the log, reads the options, sets the culture and loads the extensions that the options name.</summary>
        public void Init(string exeDir)
        {
            ExeDir = exeDir;
            ErrLog = new LogFile(Path.Combine(exeDir, "Log", "ScadaAdmin.log"));

            if (File.Exists(ConfigFileName) && !AppConfig.Load(ConfigFileName, out string errMsg))
                ErrLog.WriteError(errMsg);

            Locale.SetCulture(AppConfig.Culture);

            foreach (string code in AppConfig.Extensions)
            {
                try
                {
                    Assembly assembly;
                    try
                    {
                        assembly = Assembly.Load(new AssemblyName(code));
                    }
                    catch (FileNotFoundException)
                    {
                        assembly = Assembly.LoadFrom(Path.Combine(exeDir, code + ".dll"));
                    }

                    Type type = assembly.GetType($"Scada.Admin.Extensions.{code}.{code}Logic", true);
                    extensions.Add((ExtensionLogic)Activator.CreateInstance(type, (IAdminContext)this));
                }
                catch (Exception ex)
                {
                    ErrLog.WriteError(ex, "Error loading the extension {0}", code);
                }
            }
        }

        public bool LoadState(out string errMsg) => State.Load(StateFileName, out errMsg);

        public bool SaveState(out string errMsg) => State.Save(StateFileName, out errMsg);
    }
}
