using System.Collections.ObjectModel;
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using Scada.CustomDataExt.Models;
using ScadaAdminPresentation.Models.Enums;

namespace ScadaAdminPresentation.Models;

/// <summary>
/// A node of the view manager's tree: the synthetic root, a folder or a view. Children are kept in
/// the order of their Order value.
/// </summary>
public partial class ViewNode : ObservableObject
{
    [ObservableProperty]
    private Guid? _id = Guid.NewGuid();

    [ObservableProperty]
    private Guid? _parentId;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private ViewMetaType _type;

    [ObservableProperty]
    private bool _isVisible = true;

    [ObservableProperty]
    private bool _isExpand;

    /// <summary>
    /// Position among the siblings; a new node goes after every numbered sibling.
    /// </summary>
    [ObservableProperty]
    private int _order = int.MaxValue;

    public ViewNode Parent { get; private set; }

    public ObservableCollection<ViewNode> Children { get; } = new();

    /// <summary>
    /// Adds the node as a child, after the children whose Order is not greater than its own.
    /// </summary>
    public void AppendNode(ViewNode node)
    {
        int index = Children.Count;
        while (index > 0 && Children[index - 1].Order > node.Order)
        {
            index--;
        }

        node.Parent = this;
        Children.Insert(index, node);
    }

    public void RemoveNode(ViewNode node)
    {
        if (Children.Remove(node))
        {
            node.Parent = null;
        }
    }

    /// <summary>
    /// Moves the child next to the target (Above, Below) or to the end (Child), numbers the children
    /// 0, 1, 2... and returns the moved node and every child whose number changed.
    /// </summary>
    public IEnumerable<ViewNode> SetChildrenOrder(ViewNode moved, DragDropPosition position, ViewNode target)
    {
        int from = Children.IndexOf(moved);
        Children.RemoveAt(from);
        int to = position switch
        {
            DragDropPosition.Above => Children.IndexOf(target),
            DragDropPosition.Below => Children.IndexOf(target) + 1,
            _ => Children.Count
        };
        Children.Insert(to, moved);

        var changed = new List<ViewNode>();
        for (int i = 0; i < Children.Count; i++)
        {
            if (Children[i].Order != i || Children[i] == moved)
            {
                Children[i].Order = i;
                changed.Add(Children[i]);
            }
        }

        return changed;
    }

    /// <summary>
    /// The parent, its parent and so on up to the root.
    /// </summary>
    public IEnumerable<ViewNode> GetAncestors()
    {
        for (var node = Parent; node != null; node = node.Parent)
        {
            yield return node;
        }
    }

    /// <summary>
    /// This node followed by all its descendants, depth first.
    /// </summary>
    public IEnumerable<ViewNode> TraverseTree()
    {
        yield return this;
        foreach (var node in Children.ToList().SelectMany(x => x.TraverseTree()))
        {
            yield return node;
        }
    }

    public bool IsAncestorOf(ViewNode node) => node.GetAncestors().Contains(this);
}

public static class ViewNodeExtensions
{
    public static IEnumerable<ViewNode> TraverseTree(this IEnumerable<ViewNode> nodes) =>
        nodes.SelectMany(x => x.TraverseTree());
}

/// <summary>
/// Maps view metadata to tree nodes and back, and copies a node onto another without its place in
/// the tree.
/// </summary>
public class ViewNodeProfile : Profile
{
    public ViewNodeProfile()
    {
        CreateMap<ViewMeta, ViewNode>()
            .ForMember(x => x.Parent, o => o.Ignore())
            .ForMember(x => x.Children, o => o.Ignore());
        CreateMap<ViewNode, ViewMeta>();
        CreateMap<ViewNode, ViewNode>()
            .ForMember(x => x.Parent, o => o.Ignore())
            .ForMember(x => x.Children, o => o.Ignore());
    }
}
