// Stand-in for the Communicator's contexts (host code, not rebuilt): what the Communicator lends a driver and a device.
using Scada.Log;
using Scada.Storages;

namespace Scada.Comm.Devices
{
    /// <summary>The Communicator's application context.</summary>
    public interface ICommContext
    {
        IStorage Storage { get; }
    }

    /// <summary>The context of a communication line.</summary>
    public interface ILineContext
    {
        int CommLineNum { get; }
        ILog Log { get; }
    }
}
