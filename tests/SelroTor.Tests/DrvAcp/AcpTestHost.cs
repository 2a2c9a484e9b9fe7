using Xunit;
using Scada.Comm.Config;
using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.Logic;
using Scada.Log;
using Scada.Storages;

namespace SelroTor.Tests.DrvAcp
{
    /// <summary>Tests that point ACP_SIM_DIR at their own folder run one at a time.</summary>
    [CollectionDefinition("AcpSim", DisableParallelization = true)]
    public class AcpSimCollection { }

    /// <summary>
    /// Does the Communicator's part for a test: a config folder holding the line file (controller at 127.0.0.1),
    /// the device files and the simulated controller's file, and the driver joined as the host joins it.
    /// </summary>
    internal sealed class AcpTestHost : IDisposable, ICommContext, ILineContext, ILog
    {
        public string Dir { get; } = Directory.CreateTempSubdirectory("drvacp").FullName;
        public IStorage Storage { get; }
        public int CommLineNum { get; set; } = 1;
        public ILog Log => this;
        public List<string> Messages { get; } = [];
        public string ControllerFile => Path.Combine(Dir, "127.0.0.1.txt");

        public AcpTestHost(params string[] controllerLines)
        {
            Storage = new FileStorage(Dir);
            Environment.SetEnvironmentVariable("ACP_SIM_DIR", Dir);
            SaveLine(1, "127.0.0.1");
            File.WriteAllLines(ControllerFile, controllerLines);
        }

        public void SaveLine(int lineNum, string address)
        {
            AcpLineConfig config = new() { ConnectionOptions = new ACPConnectionOptions { DeviceId = address } };
            Assert.True(config.Save(Storage, AcpLineConfig.GetFileName(lineNum), out string errMsg), errMsg);
        }

        public void SaveDevice(int deviceNum, ReadConfig[] reads, params WriteConfig[] writes)
        {
            AcpDeviceConfig config = new() { ReadConfigs = [.. reads], WriteConfigs = [.. writes] };
            Assert.True(config.Save(Storage, AcpDeviceConfig.GetFileName(deviceNum), out string errMsg), errMsg);
        }

        public static ReadConfig Read(string varName, string dataType) => new()
        {
            Active = true, DisplayName = varName + " name", TagCode = varName, VarName = varName, DataType = dataType
        };

        public static WriteConfig Write(string cmdCode, string varName, string dataType) => new()
        {
            DisplayName = cmdCode, CmdNum = 1, CmdCode = cmdCode, VarName = varName, DataType = dataType
        };

        /// <summary>Creates the device through the driver, starts the line and inits the tags.</summary>
        public DeviceLogic Start(int deviceNum = 1)
        {
            DeviceLogic device = new DrvAcpLogic(this).CreateDevice(this, new DeviceConfig { DeviceNum = deviceNum });
            device.OnCommLineStart();
            device.InitDeviceTags();
            return device;
        }

        public void Dispose() => Directory.Delete(Dir, true);

        void ILog.WriteLine(string text, object[] args) => Messages.Add(args.Length > 0 ? string.Format(text, args) : text);
        void ILog.WriteAction(string text, object[] args) => Messages.Add(text);
        void ILog.WriteError(string text, object[] args) => Messages.Add(text);
        void ILog.WriteError(Exception ex, string text, object[] args) => Messages.Add(text);
    }
}
