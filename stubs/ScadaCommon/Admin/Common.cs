// Stand-in for the SCADA platform's common types that the IDE and the scheme editor name: the exception, option lists, the logger alias target.
namespace Scada
{
    /// <summary>An error of the SCADA platform.</summary>
    public class ScadaException : Exception
    {
        public ScadaException(string message) : base(message)
        {
        }

        public ScadaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace Scada.Config
{
    /// <summary>Named options of a group, as text.</summary>
    public class OptionList : SortedList<string, string>
    {
    }
}

namespace Scada.Log
{
    /// <summary>Named by an alias of the IDE only.</summary>
    public interface ILogger
    {
    }

    /// <summary>A log that appends lines with their time to a file.</summary>
    public class LogFile : ILog
    {
        private readonly object lockObj = new();

        public LogFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        private static string Format(string text, object[] args) => args is { Length: > 0 } ? string.Format(text, args) : text;

        private void Write(string kind, string text)
        {
            lock (lockObj)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
                    File.AppendAllText(FileName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {kind}{text}{Environment.NewLine}");
                }
                catch (IOException)
                {
                }
            }
        }

        public void WriteLine(string text = "", params object[] args) => Write("", Format(text, args));
        public void WriteAction(string text, params object[] args) => Write("", Format(text, args));
        public void WriteError(string text, params object[] args) => Write("Error: ", Format(text, args));
        public void WriteError(Exception ex, string text = "", params object[] args) =>
            Write("Error: ", (text == "" ? "" : Format(text, args) + ": ") + ex);
    }
}
