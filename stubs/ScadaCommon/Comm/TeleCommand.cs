// Stand-in for the SCADA platform's telecontrol command (host code, not rebuilt): code, value and data of a command.
using System.Text;

namespace Scada.Data.Models
{
    public class TeleCommand
    {
        public string CmdCode { get; set; }
        public double CmdVal { get; set; }
        public byte[] CmdData { get; set; }

        public string GetCmdDataString() => CmdData == null ? "" : Encoding.UTF8.GetString(CmdData);
    }
}
