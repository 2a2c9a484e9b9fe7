using CommunityToolkit.Mvvm.Input;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;

namespace SelroTor.Commands.ViewModel
{
    [RegisterAsCommand(Key = "ExitApplication")]
    internal partial class ExitCommand : CommandBase, IXvisualCommand
    {
        private readonly ICommandCenter cmc;

        public ExitCommand(ICommandCenter cmc)
        {
            this.cmc = cmc;
        }

        [RelayCommand]
        public override void Execute(object paramter = null)
        {
            // The project is closed through its command before the WPF application shuts down.
            cmc.GetCommand<CloseProjectCommand>().Execute();
            System.Windows.Application.Current.Shutdown();
        }
    }
}
