/*
 * Command registered under the key "CloseAll" that asks the dock manager to close every open view
 * and ignores whether the dock manager reports the close as cancelled.
 */
using CommunityToolkit.Mvvm.Input;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;

namespace SelroTor.Commands;


[RegisterAsCommand(Key = "CloseAll")]
public partial class CloseAllCommand : CommandBase
{
    IDockManager _dockManager;

    public CloseAllCommand(IDockManager dockManager)
    {
        this._dockManager = dockManager;
    }

    [RelayCommand]
    public override void Execute(object parameter = null)
    {
        _dockManager.CloseAllViews(out var cancel);
    }
}
