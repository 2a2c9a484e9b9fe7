/*
 * Builds an observable tree of VarQueryNode items for binding, where AsRoot makes a parentless top
 * node and AddChild wraps each content item in a new node linked back to its parent.
 */
using acp_idl.PlcAccess;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace Scada.Comm.Drivers.DrvAcp.View;

public partial class AcpNode() : ObservableObject
{
    public VarQueryNode Content { get; set; }


    public AcpNode Parent { get; set; }

    public ObservableCollection<AcpNode> Children { get; set; } = new();

    public void AddChild(VarQueryNode childContent)
    {
        var child = new AcpNode()
        {
            Content = childContent,
            Parent = this
        };
        // Adding to the ObservableCollection raises change notifications, so a bound view shows
        // the new child.
        Children.Add(child);
    }

    public static AcpNode AsRoot()
    {
        var rootNode = new VarQueryNode()
        {
            NodeType = VarQueryNodeType.Node,
            NodeName = "root"
        };

        return new AcpNode()
        {
            Parent = null,
            Content = rootNode
        };
    }
}
