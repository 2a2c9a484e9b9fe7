/*
 * Registers test commands in a DryIoc container the way the IDE does, then checks that the command
 * center returns the same instance by type and by key and gives out a bindable RelayCommand for
 * it. A plain command gets a binding command that asks the command's own CanExecute. A command
 * with a generated RelayCommand is bound through that generated command.
 */
using CommunityToolkit.Mvvm.Input;
using DryIoc;
using XvisualCommon.Commands;
using XvisualCommon.Infrastructure;
using Xunit;

namespace SelroTor.Tests.Xvisual
{
    public partial class CommandCenterTests
    {
        private class SaveTestCommand : CommandBase
        {
            public bool CanSave;
            public int Runs;

            public override void Execute(object parameter = null) => Runs++;

            public override bool CanExecute(object parameter) => CanSave;
        }

        private partial class CloseTestCommand : CommandBase
        {
            public bool CanClose { get; set; }

            /// <summary>
            /// Generates a relay command for Execute whose CanExecute reads CanClose; the class is
            /// partial so the generator can add it.
            /// </summary>
            [RelayCommand(CanExecute = nameof(CanClose))]
            public override void Execute(object parameter = null) { }
        }

        private static ICommandCenter Register(params (Type type, string key)[] commands)
        {
            var container = new Container();
            // One singleton CommandCenter serves both its class and its interface.
            container.RegisterMany([typeof(CommandCenter), typeof(ICommandCenter)], typeof(CommandCenter), Reuse.Singleton);
            // As the IDE registers a command: as itself, and as IXvisualCommand under its key.
            foreach (var (type, key) in commands)
            {
                container.Register(type, Reuse.Singleton);
                // The keyed entry resolves the type's singleton, so the key and the type return
                // the same instance.
                container.RegisterDelegate(typeof(IXvisualCommand), r => r.Resolve(type), Reuse.Singleton, serviceKey: key);
            }
            return container.Resolve<ICommandCenter>();
        }

        [Fact]
        public void ACommandIsFoundByKeyAndByTypeAndItsBindingCommandRunsIt()
        {
            var center = Register((typeof(SaveTestCommand), "Save"));

            SaveTestCommand command = center.GetCommand<SaveTestCommand>();
            Assert.Same(command, center.GetCommand("Save"));
            Assert.Same(command, center.GetOrDefaultCommand("Save"));
            Assert.Null(center.GetOrDefaultCommand("Missing"));

            IRelayCommand binding = center.GetCommand("Save").ExecuteCommand;
            int changes = 0;
            binding.CanExecuteChanged += (_, _) => changes++;
            // The binding asks the command's CanExecute, which stays false until CanSave is set.
            Assert.False(binding.CanExecute(null));
            command.CanSave = true;
            // Raising the command's notice fires the binding's CanExecuteChanged once.
            command.RaiseCanExecuteChanged();
            Assert.Equal(1, changes);
            Assert.True(binding.CanExecute(null));
            binding.Execute(null);
            Assert.Equal(1, command.Runs);
        }

        [Fact]
        public void ACommandWithItsOwnRelayCommandIsBoundThroughItsCanExecuteRule()
        {
            var center = Register((typeof(CloseTestCommand), "CloseProject"));
            var command = center.GetCommand<CloseTestCommand>();

            IRelayCommand binding = center.GetCommand("CloseProject").ExecuteCommand;
            // The command's own relay command is given out unchanged as the binding.
            Assert.Same(command.ExecuteCommand, binding);
            Assert.False(binding.CanExecute(null));
            command.CanClose = true;
            // CanClose is read at call time, so no change notice is needed.
            Assert.True(binding.CanExecute(null));
        }
    }
}
