// Stand-in for the Communicator's device configuration (host code, not rebuilt): the device number.
namespace Scada.Comm.Config
{
    public class DeviceConfig
    {
        public int DeviceNum { get; set; }
    }
}
