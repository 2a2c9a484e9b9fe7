using System.Windows.Input;

namespace XvisualCommon.Commands
{
    /// <summary>
    /// Finds the registered commands by type or by their RegisterAsCommand key, and keeps their shortcuts.
    /// </summary>
    public interface ICommandCenter
    {
        /// <summary>The command of that type; throws when it is not registered.</summary>
        T GetCommand<T>() where T : IXvisualCommand;

        /// <summary>The command registered under the key; throws when there is none.</summary>
        IXvisualCommand GetCommand(string key);

        /// <summary>The command of that type, or null when it is not registered.</summary>
        T GetOrDefaultCommand<T>() where T : class, IXvisualCommand;

        /// <summary>The command registered under the key, or null when there is none.</summary>
        IXvisualCommand GetOrDefaultCommand(string key);

        /// <summary>The command that a "tool" menu item names by key, or null when there is none.</summary>
        IXvisualCommand GetToolCommand(string key);

        void RegisterShortcut(string key, KeyGesture gesture);

        /// <summary>Command keys with their shortcuts, in the order registered.</summary>
        IEnumerable<KeyValuePair<string, KeyGesture>> ShortcutsCommands { get; }
    }
}
