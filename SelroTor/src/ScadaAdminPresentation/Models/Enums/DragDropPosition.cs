namespace ScadaAdminPresentation.Models.Enums;

/// <summary>
/// Where a dragged view node lands relative to the node it is dropped on.
/// </summary>
public enum DragDropPosition
{
    /// <summary>Before the target, as its sibling.</summary>
    Above,
    /// <summary>After the target, as its sibling.</summary>
    Below,
    /// <summary>Inside the target, as its last child.</summary>
    Child
}
