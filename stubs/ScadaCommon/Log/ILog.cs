// Stand-in for the SCADA platform's log contract (host code, not rebuilt): the members that the parts call.
namespace Scada.Log
{
    public interface ILog
    {
        void WriteLine(string text = "", params object[] args);
        void WriteAction(string text, params object[] args);
        void WriteError(string text, params object[] args);
        void WriteError(Exception ex, string text = "", params object[] args);
    }

    /// <summary>A log that writes to the console, for the stand-in hosts.</summary>
    public class ConsoleLog : ILog
    {
        private static string Format(string text, object[] args) => args is { Length: > 0 } ? string.Format(text, args) : text;

        public void WriteLine(string text = "", params object[] args) => Console.WriteLine(Format(text, args));
        public void WriteAction(string text, params object[] args) => Console.WriteLine(Format(text, args));
        public void WriteError(string text, params object[] args) => Console.Error.WriteLine(Format(text, args));
        public void WriteError(Exception ex, string text = "", params object[] args) =>
            Console.Error.WriteLine(Format(text, args) + (text == "" ? "" : ": ") + ex.Message);
    }
}
