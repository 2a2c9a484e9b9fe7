// Stand-in for the Communicator's driver and device logic bases (host code, not rebuilt): the members that drivers override and call.
using Scada.Comm.Config;
using Scada.Config;
using Scada.Data.Models;
using Scada.Log;
using Scada.Storages;

namespace Scada.Comm.Devices
{
    /// <summary>A driver: its code and a device logic per configured device.</summary>
    public abstract class DriverLogic(ICommContext commContext)
    {
        protected ICommContext CommContext { get; } = commContext;

        public abstract string Code { get; }

        public abstract DeviceLogic CreateDevice(ILineContext lineContext, DeviceConfig deviceConfig);
    }

    /// <summary>A device of a line: the Communicator starts the line, inits the tags, runs sessions and sends commands.</summary>
    public abstract class DeviceLogic
    {
        protected DeviceLogic(ICommContext commContext, ILineContext lineContext, DeviceConfig deviceConfig)
        {
            LineContext = lineContext;
            DeviceNum = deviceConfig.DeviceNum;
            Storage = commContext.Storage;
            Log = lineContext.Log;
            DeviceTags = new DeviceTags();
            DeviceData = new DeviceData(DeviceTags);
        }

        public ILineContext LineContext { get; }
        public int DeviceNum { get; }
        public DeviceTags DeviceTags { get; }
        public DeviceData DeviceData { get; }
        public bool CanSendCommands { get; protected set; }
        public bool ConnectionRequired { get; protected set; }
        protected IStorage Storage { get; }
        protected ILog Log { get; }

        public virtual void OnCommLineStart() { }

        public virtual void InitDeviceTags() { }

        public virtual void Session()
        {
            Log.WriteLine("{0:T} Session with device {1}", DateTime.Now, DeviceNum);
        }

        public virtual void SendCommand(TeleCommand cmd)
        {
            Log.WriteLine("{0:T} Command {1} = {2} to device {3}", DateTime.Now, cmd.CmdCode, cmd.CmdVal, DeviceNum);
        }

        // The stand-in keeps no request, session or command statistics, so these only mark the end.
        protected void FinishRequest() { }
        protected void FinishSession() { }
        protected void FinishCommand() { }
    }

    /// <summary>Base of a device configuration kept in a file per device.</summary>
    public abstract class DeviceConfigBase : ConfigBase
    {
        public static string GetFileName(string driverCode, int deviceNum) => $"{driverCode}_{deviceNum:D3}.xml";
    }
}
