using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.Common;

namespace Scada.Comm.Drivers.DrvAcp.Logic
{
    /// <summary>
    /// Implements the communication driver logic.
    /// <para>Реализует логику драйвера связи.</para>
    /// </summary>
    public class DrvAcpLogic : DriverLogic
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DrvAcpLogic"/> class.
        /// </summary>
        public DrvAcpLogic(ICommContext commContext) 
            : base(commContext)
        {
        }


        /// <summary>
        /// Gets the driver code.
        /// <para>Возвращает код драйвера.</para>
        /// </summary>
        public override string Code
        {
            // This code must match the driver name the Communicator uses to find this driver.
            get
            {
                return "DrvAcp";
            }
        }


        /// <summary>
        /// Creates a device logic instance.
        /// <para>Создаёт экземпляр логики КП.</para>
        /// </summary>
        /// <param name="lineContext">The line context.</param>
        /// <param name="deviceConfig">The device configuration.</param>
        public override DeviceLogic CreateDevice(ILineContext lineContext, Config.DeviceConfig deviceConfig)
        {
            // A new device logic object is created for every configured device, each with its own
            // client helper.
            return new DevAcpLogic(CommContext, lineContext, deviceConfig);
        }
    }
}
