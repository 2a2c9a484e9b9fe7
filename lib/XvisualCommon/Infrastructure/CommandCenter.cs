using System.Windows.Input;
using DryIoc;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;

namespace XvisualCommon.Infrastructure
{
    /// <summary>
    /// Finds the commands in the container: by type, or as IXvisualCommand under their key.
    /// </summary>
    [RegisterAsService(Lifetime.Singleton, typeof(ICommandCenter))]
    public class CommandCenter : ICommandCenter
    {
        private readonly IContainer _container;
        // Made on the first shortcut only, so looking up commands needs no WPF input types.
        private List<KeyValuePair<string, KeyGesture>> _shortcuts;

        public CommandCenter(IContainer container)
        {
            _container = container;
        }

        public T GetCommand<T>() where T : IXvisualCommand => _container.Resolve<T>();

        public IXvisualCommand GetCommand(string key) => _container.Resolve<IXvisualCommand>(key);

        public T GetOrDefaultCommand<T>() where T : class, IXvisualCommand => _container.Resolve<T>(IfUnresolved.ReturnDefault);

        public IXvisualCommand GetOrDefaultCommand(string key) => _container.Resolve<IXvisualCommand>(key, IfUnresolved.ReturnDefault);

        public IXvisualCommand GetToolCommand(string key) => GetOrDefaultCommand(key);

        public void RegisterShortcut(string key, KeyGesture gesture)
        {
            _shortcuts ??= new();
            _shortcuts.RemoveAll(x => x.Key == key);
            _shortcuts.Add(new(key, gesture));
        }

        public IEnumerable<KeyValuePair<string, KeyGesture>> ShortcutsCommands => _shortcuts ?? [];
    }
}
