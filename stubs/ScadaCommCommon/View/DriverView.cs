// Stand-in for the Administrator's driver and device view bases (host code, not rebuilt): what a driver view overrides and uses.
using Scada.Comm.Config;
using Scada.Data.Entities;

namespace Scada.Comm.Devices
{
    /// <summary>A driver's user interface, loaded by the Administrator; the host sets AppDirs.</summary>
    public abstract class DriverView
    {
        public AppDirs AppDirs { get; set; } = new();

        public bool CanCreateDevice { get; protected set; }

        public virtual string Name => "";

        public virtual string Descr => "";

        public virtual DeviceView CreateDeviceView(LineConfig lineConfig, DeviceConfig deviceConfig)
        {
            return null;
        }
    }

    /// <summary>The user interface of one device of a line.</summary>
    public abstract class DeviceView(DriverView parentView, LineConfig lineConfig, DeviceConfig deviceConfig)
    {
        public DriverView ParentView { get; } = parentView;

        public LineConfig LineConfig { get; } = lineConfig;

        public DeviceConfig DeviceConfig { get; } = deviceConfig;

        public int DeviceNum => DeviceConfig.DeviceNum;

        public AppDirs AppDirs => ParentView.AppDirs;

        public bool CanShowProperties { get; protected set; }

        /// <summary>Shows the device's properties; true when they changed.</summary>
        public virtual bool ShowProperties()
        {
            return false;
        }

        public virtual PollingOptions GetPollingOptions()
        {
            return new PollingOptions();
        }

        /// <summary>The channels that the Administrator creates for the device.</summary>
        public virtual ICollection<CnlPrototype> GetCnlPrototypes()
        {
            return null;
        }
    }
}
