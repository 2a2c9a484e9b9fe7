// Stand-in for the SCADA platform's Communicator configuration types that the IDE names by alias only.
namespace Scada.Comm.Config
{
    /// <summary>A communication channel of a Communicator line.</summary>
    public class Channel
    {
    }

    /// <summary>A TCP listener channel of a Communicator line.</summary>
    public class TcpListener
    {
    }
}
