using CommunityToolkit.Mvvm.Input;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;

namespace SelroTor.Commands.ViewModel
{
    [RegisterAsCommand(Key = "ExitApplication")]
    internal partial class ExitCommand : CommandBase, IXvisualCommand
    {
        private readonly ICommandCenter cmdCenter;

        public ExitCommand(ICommandCenter cmdCenter)
        {
            this.cmdCenter = cmdCenter;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {
            // The project is closed through its command before the WPF application shuts down; a
            // project still open means the close prompt was cancelled, and the application stays.
            var closeProject = cmdCenter.GetCommand<CloseProjectCommand>();
            closeProject.Execute();
            if (!closeProject.CanCloseProject)
                System.Windows.Application.Current.Shutdown();
        }
    }
}
