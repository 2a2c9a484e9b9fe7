/*
 * Holds status-bar state: the selected instance and profile names with their visibility flags,
 * plus title and culture, each raising change notifications for bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Providers;

namespace SelroTor.ViewModels;

public partial class StatusProvider : ObservableObject, IStatusProvider
{
    [ObservableProperty]
    private bool _selectedInstanceVisible;
    [ObservableProperty]
    private bool _selectedProfileVisible;

    [ObservableProperty]
    private string _selectedInstance = "";

    [ObservableProperty]
    private string _selectedProfile = "";

    [ObservableProperty]
    private string _title = "";

    [ObservableProperty]
    private string _culture = "";
}
