/*
 * Reloads the configuration database through the main form's reload menu handler, then broadcasts
 * a ConfigDatabaseUpdateMessage on the default weak-reference messenger.
 */
using CommunityToolkit.Mvvm.Input;
using DryIoc;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;

namespace SelroTor.Commands.Trees
{
    /// <summary>
    /// 重载配置数据库节点命令
    /// </summary>
    [RegisterAsCommand(Key = "ReloadConfigDatabaseNode")]
    public partial class ReloadConfigDatabaseNodeCommand : CommandBase
    {
        private readonly IContainer container;

        public ReloadConfigDatabaseNodeCommand(IContainer container)
        {
            this.container = container;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {

            container.Resolve<FrmMain>().miBaseReload_Click(null, null);
            // The message is sent after the reload, so recipients registered for it refresh
            // against the data that was just reloaded.
            WeakReferenceMessenger.Default.Send(new SelroTor.ViewModels.Messages.ConfigDataMessages.ConfigDatabaseUpdateMessage("Cnl"));
        }
    }
}
