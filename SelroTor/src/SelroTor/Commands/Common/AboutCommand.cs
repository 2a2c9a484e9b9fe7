/*
 * Shows the about dialog through FrmAbout.ShowAbout with the injected AppData, and [RelayCommand]
 * makes Execute available to bindings as a generated ExecuteCommand property.
 */
using CommunityToolkit.Mvvm.Input;
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;

namespace SelroTor.Commands.Common
{
    [RegisterAsCommand(Key = "About")]
    public partial class AboutCommand : CommandBase
    {
        private readonly AppData appData;

        public AboutCommand(AppData appData)
        {
            this.appData = appData;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {
            FrmAbout.ShowAbout(appData);
        }
    }
}
