// Stand-in for the ACP client library and its controller (a device, not served here): one simulated controller
// per device address, whose variables are lines "name TYPE value" in the file <address>.txt of the folder
// named by the environment variable ACP_SIM_DIR (the current folder when unset); lines starting with # are comments.
using acp_idl.PlcAccess;
using AcpSharp.Sim;
using sinsegye.acpsharp.plcopen;
using System.Text.RegularExpressions;

namespace sinsegye.acpsharp.acp.native
{
    public static class ACPNativeMethods
    {
        public enum ConnectionType
        {
            Tcp
        }
    }
}

namespace sinsegye.acpsharp.acp
{
    public class AcpClient : IDisposable
    {
        private static readonly object fileLock = new();
        private static readonly Regex lineRegex = new(@"^([^#\s]\S*)\s+(\S+)\s?(.*)$");
        private readonly string fileName;
        private bool disposed;

        public AcpClient(string deviceId, native.ACPNativeMethods.ConnectionType connectionType,
            int sendTimeoutMS, int recTimeoutMS, int bufferSize)
        {
            if (!string.IsNullOrEmpty(deviceId))
            {
                string dir = Environment.GetEnvironmentVariable("ACP_SIM_DIR");
                fileName = Path.Combine(string.IsNullOrEmpty(dir) ? "." : dir, deviceId + ".txt");
            }
        }

        /// <summary>Lists the children of a node: groups (the name part before the next dot) and variables.</summary>
        public bool BrowseVar(VarQueryReq req, out VarQueryResp resp)
        {
            resp = new VarQueryResp();
            if (!TryReadLines(out List<string> lines, out _))
                return false;

            string prefix = req.NodeName == "root" ? "" : req.NodeName + ".";
            List<VarQueryNode> nodes = [];
            foreach (string line in lines)
            {
                Match m = lineRegex.Match(line);
                if (!m.Success || !m.Groups[1].Value.StartsWith(prefix))
                    continue;

                string name = m.Groups[1].Value;
                int dot = name.IndexOf('.', prefix.Length);
                VarQueryNode node = dot < 0
                    ? new VarQueryNode { NodeName = name, NodeType = VarQueryNodeType.acp_qntAttribute }
                    : new VarQueryNode { NodeName = name[..dot], NodeType = VarQueryNodeType.QueryVar };
                if (!nodes.Any(n => n.NodeName == node.NodeName))
                    nodes.Add(node);
            }

            resp.Node = nodes.ToArray();
            return true;
        }

        /// <summary>Fills the value object from the controller's variable of that name and type.</summary>
        public bool ReadVar(string varName, IPlcOpenType value, ref string errorMsg)
        {
            if (!TryReadLines(out List<string> lines, out errorMsg) ||
                !TryFindVar(lines, varName, value, out _, out Match m, out errorMsg))
                return false;

            try
            {
                ((ISimValue)value).Parse(m.Groups[3].Value.Trim());
                return true;
            }
            catch (Exception ex) when (ex is FormatException or OverflowException)
            {
                errorMsg = $"Value of {varName} is not a {m.Groups[2].Value}: {ex.Message}";
                return false;
            }
        }

        /// <summary>Stores the value into the controller's variable of that name and type.</summary>
        public bool WriteVar(string varName, IPlcOpenType value, out string errorMsg)
        {
            lock (fileLock)
            {
                if (!TryReadLines(out List<string> lines, out errorMsg) ||
                    !TryFindVar(lines, varName, value, out int index, out Match m, out errorMsg))
                    return false;

                lines[index] = $"{varName} {m.Groups[2].Value} {((ISimValue)value).Format()}";
                File.WriteAllLines(fileName, lines);
                return true;
            }
        }

        public void Dispose()
        {
            disposed = true;
        }

        private bool TryReadLines(out List<string> lines, out string errorMsg)
        {
            lines = null;
            errorMsg = null;
            if (disposed)
                errorMsg = "The client is disposed";
            else if (fileName == null || !File.Exists(fileName))
                errorMsg = $"No controller answers at {fileName ?? "an empty address"}";
            else
            {
                lock (fileLock)
                {
                    lines = File.ReadAllLines(fileName).ToList();
                }
            }
            return lines != null;
        }

        private static bool TryFindVar(List<string> lines, string varName, IPlcOpenType value,
            out int index, out Match match, out string errorMsg)
        {
            for (index = 0; index < lines.Count; index++)
            {
                match = lineRegex.Match(lines[index]);
                if (match.Success && match.Groups[1].Value == varName)
                {
                    string typeName = match.Groups[2].Value;
                    errorMsg = value?.GetType().Name == typeName ? null :
                        $"Variable {varName} is a {typeName}, not a {value?.GetType().Name ?? "null"}";
                    return errorMsg == null;
                }
            }

            match = null;
            errorMsg = $"Unknown variable {varName}";
            return false;
        }
    }
}
