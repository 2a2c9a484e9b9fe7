using Scada.Admin.Extensions;
using Scada.Data.Models;
using Scada.Comm.Devices;

namespace Scada.Comm.Drivers.DrvAcp.View
{
    /// <summary>
    /// Represents the driver implementation, characterized by its characteristics and functionalities.
    /// Defines the driver's common info and contains methods to create instances of view and framework.
    /// </summary>
    public class DrvAcpView : DriverView
    {
        /// <summary>
        /// 初始化视图
        /// </summary>
        public DrvAcpView()
        {
            // Lets the Administrator create devices for this driver.
            CanCreateDevice = true;
        }

        /// <summary>
        /// Gets the driver's short name.
        /// </summary>
        public override string Name => "DrvAcp";

        /// <summary>
        /// Gets the driver description that is displayed in the Administrator.
        /// </summary>
        public override string Descr => "Facilitates communication with controllers using the ACP protocol for advanced control processes";

        /// <summary>
        /// Creates a device view associated with the view.
        /// 创建与该视图关联的设备视图。
        /// </summary>
        public override DeviceView CreateDeviceView(Config.LineConfig lineConfig, Config.DeviceConfig deviceConfig)
        {
            // Every device on any line gets the same view type; line and device settings are
            // passed on unchanged.
            return new DevAcpView(this, lineConfig, deviceConfig);
        }
    }
}
