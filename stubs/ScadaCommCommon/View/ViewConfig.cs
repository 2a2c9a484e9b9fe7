// Stand-in for the Communicator's line configuration and polling options as a driver view sees them (host code, not rebuilt).
namespace Scada.Comm.Config
{
    public class LineConfig
    {
        public int CommLineNum { get; set; }
    }

    public class PollingOptions
    {
        public int Delay { get; set; }

        /// <summary>Options with the usual pause between requests.</summary>
        public static PollingOptions CreateWithDefaultDelay()
        {
            return new PollingOptions { Delay = 200 };
        }
    }
}
