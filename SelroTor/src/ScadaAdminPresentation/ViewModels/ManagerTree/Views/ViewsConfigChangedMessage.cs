using ScadaAdminPresentation.Models;

namespace ScadaAdminPresentation.ViewModels.ManagerTree.Views;

/// <summary>
/// Sent by the view manager with the current views whenever its tree may have changed.
/// </summary>
public class ViewsConfigChangedMessage(List<ViewNode> nodes)
{
    public IEnumerable<ViewNode> Nodes { get; } = nodes;
}
