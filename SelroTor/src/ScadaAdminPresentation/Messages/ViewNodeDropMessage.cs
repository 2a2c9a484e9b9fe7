using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.Models.Enums;

namespace ScadaAdminPresentation.Messages;

/// <summary>
/// Sent by the view manager's tree when a node is dropped on another.
/// </summary>
public class ViewNodeDropMessage(ViewNode dragingNode, ViewNode dropedNode, DragDropPosition position)
{
    public ViewNode DragingNode { get; } = dragingNode;
    public ViewNode DropedNode { get; } = dropedNode;
    public DragDropPosition Position { get; } = position;
}
