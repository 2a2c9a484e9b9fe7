using Prism.Navigation.Regions;
using SelroTor.Views.ApplicationOptionNode;

namespace SelroTor.ViewModels.ApplicationOptionNode;

/// <summary>
/// The application options document: its content region shows the web options.
/// </summary>
public class ApplicationOptionsViewModel
{
    public const string ContentRegion = "WebConfigRegion";

    public ApplicationOptionsViewModel(IRegionManager regionManager)
    {
        regionManager.RegisterViewWithRegion<WebConfigView>(ContentRegion);
    }

    public string ContentId { get; set; }
}
