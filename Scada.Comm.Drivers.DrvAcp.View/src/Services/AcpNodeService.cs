/*
 * Builds a tree of ACP variables for a device by walking it depth-first from a root node on a
 * thread-pool task, querying each node's children by name through one shared client.
 */
#pragma warning disable CA1416

using Scada.Comm.Drivers.DrvAcp.Common;

namespace Scada.Comm.Drivers.DrvAcp.View.Services
{
    internal class AcpNodeService
    {
        public async Task<AcpNode> LoadAcpTreeAsync(string deviceId)
        {
            AcpClientHelper client = new(new ACPConnectionOptions { DeviceId = deviceId });
            AcpNode root = AcpNode.AsRoot();

            try
            {
                await Task.Run(() =>
                {
                    LoadNode(root, ref client);
                });
            }
            finally
            {
                // The client is disposed whether the walk completes or throws.
                client.Client.Dispose();
            }

            return root;
        }

        private void LoadNode(AcpNode node, ref AcpClientHelper client)
        {
            // Recursion continues only for nodes of type QueryNone or QueryVar; a null node or
            // null content gives null, which matches neither, so the walk stops there.
            if (!Enumerable.Contains([
                acp_idl.PlcAccess.VarQueryNodeType.QueryNone,
                acp_idl.PlcAccess.VarQueryNodeType.QueryVar
            ], node?.Content?.NodeType))
            {
                return;
            }

            client.GetVar(node.Content.NodeName).ForEach(x => node.AddChild(x));
            foreach (var item in node.Children)
            {
                LoadNode(item, ref client);
            }
        }
    }
}
