// Stand-in for the Communicator's phrases (host code, not rebuilt): the phrases that the driver logs.
namespace Scada.Comm.Lang
{
    public static class CommPhrases
    {
        public static string InvalidCommand { get; } = "Error: invalid command";
    }
}
