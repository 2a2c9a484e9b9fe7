// Stand-in for the ACP client library's browse messages (a device library, not served here).
namespace acp_idl.PlcAccess
{
    /// <summary>Kind of a node in the controller's variable tree.</summary>
    public enum VarQueryNodeType
    {
        /// <summary>The root, expanded by a tree walk.</summary>
        QueryNone = 0,
        Node = QueryNone,
        /// <summary>A group of variables (a program or a structure), expanded by a tree walk.</summary>
        QueryVar = 1,
        /// <summary>A variable that can be read and written.</summary>
        acp_qntAttribute = 2
    }

    public class VarQueryNode
    {
        /// <summary>Full name of the node, e.g. "Main.Speed".</summary>
        public string NodeName { get; set; }
        public VarQueryNodeType NodeType { get; set; }
    }

    public class VarQueryReq
    {
        /// <summary>Node whose children are listed; "root" for the top.</summary>
        public string NodeName { get; set; }
    }

    public class VarQueryResp
    {
        public VarQueryNode[] Node { get; set; } = [];
    }
}
