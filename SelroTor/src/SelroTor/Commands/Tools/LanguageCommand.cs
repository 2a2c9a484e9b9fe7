/*
 * Opens the culture setting by resolving the main form from the container and calling its culture
 * menu handler with a null sender and null event arguments, leaving the rest to the form.
 */
using CommunityToolkit.Mvvm.Input;
using DryIoc;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
namespace SelroTor.Commands.Tools
{
    [RegisterAsCommand(Key = "Language")]
    public partial class LanguageCommand : CommandBase
    {

        private readonly IContainer container;

        public LanguageCommand(IContainer container)

        {
            this.container = container;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {
            container.Resolve<FrmMain>().miToolsCulture_Click(null, null);
        }
    }
}
