/*
 * Wraps one AcpClient built from the connection options and offers a browse that returns the
 * variable nodes under a named node.
 */
using sinsegye.acpsharp.acp;
using sinsegye.acpsharp.acp.native;
using System.Collections.Generic;
using System.Linq;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    public class AcpClientHelper
    {
        public AcpClient Client { get; private set; }

        public AcpClientHelper(ACPConnectionOptions options)
        {
            Client = new AcpClient(options.DeviceId, options.ConnectionType, options.SendTimeoutMS,
                options.RecTimeoutMS, 10485760);
        }


        /// <summary>
        /// 根据节点名查询所有变量
        /// </summary>
        /// <param name="node">节点名，root查询所有变量</param>
        /// <returns></returns>
        public List<acp_idl.PlcAccess.VarQueryNode> GetVar(string node = "root")
        {
            // Only the out struct's Node collection is used for the result, and ToList copies it
            // into a new list on each call.
            Client.BrowseVar(new acp_idl.PlcAccess.VarQueryReq { NodeName = node }, out var varQueryRespStruct);
            return varQueryRespStruct.Node.ToList();
        }
    }
}
