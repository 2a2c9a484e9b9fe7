using DryIoc;
using XvisualCommon.Commands;
using XvisualCommon.Infrastructure;
using Xunit;

namespace SelroTor.Tests.Xvisual
{
    public class CommandCenterTests
    {
        private class SaveTestCommand : CommandBase
        {
            public bool CanSave;
            public int Runs;

            public override void Execute(object parameter = null) => Runs++;

            public override bool CanExecute(object parameter) => CanSave;
        }

        [Fact]
        public void ACommandIsFoundByKeyAndByTypeAndItsBindingCommandRunsIt()
        {
            var container = new Container();
            container.RegisterMany([typeof(CommandCenter), typeof(ICommandCenter)], typeof(CommandCenter), Reuse.Singleton);
            // As the IDE registers a command: as itself, and as IXvisualCommand under its key.
            container.Register(typeof(SaveTestCommand), Reuse.Singleton);
            container.RegisterDelegate(typeof(IXvisualCommand), r => r.Resolve(typeof(SaveTestCommand)), Reuse.Singleton, serviceKey: "Save");
            var center = container.Resolve<ICommandCenter>();

            SaveTestCommand command = center.GetCommand<SaveTestCommand>();
            Assert.Same(command, center.GetCommand("Save"));
            Assert.Same(command, center.GetOrDefaultCommand("Save"));
            Assert.Null(center.GetOrDefaultCommand("Missing"));

            int changes = 0;
            command.ExecuteCommand.CanExecuteChanged += (_, _) => changes++;
            Assert.False(command.ExecuteCommand.CanExecute(null));
            command.CanSave = true;
            command.RaiseCanExecuteChanged();
            Assert.Equal(1, changes);
            Assert.True(command.ExecuteCommand.CanExecute(null));
            center.GetCommand("Save").ExecuteCommand.Execute(null);
            Assert.Equal(1, command.Runs);
        }
    }
}
