/*
 * Opens the application options by resolving the main form from the container on each run and
 * calling its options menu handler with a null sender and null event arguments.
 */
using CommunityToolkit.Mvvm.Input;
using DryIoc;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;

namespace SelroTor.Commands.Tools
{
    [RegisterAsCommand(Key = "Settings")]
    public partial class SettingsCommand : CommandBase
    {
        private readonly IContainer container;

        public SettingsCommand(IContainer container) 

        {
            this.container = container;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {
            container.Resolve<FrmMain>().miToolsOptions_Click(null, null);
        }
    }
}
