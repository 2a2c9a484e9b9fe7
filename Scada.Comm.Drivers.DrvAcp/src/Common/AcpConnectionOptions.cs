/*
 * Holds the settings for reaching an ACP device, with defaults of port 600, 1000 ms send and
 * receive timeouts and reconnection on. Only the device address goes through XML, stored as the
 * child element IP. The other values keep whatever they already hold when loading.
 */
using sinsegye.acpsharp.acp.native;
using System.Xml;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    public class ACPConnectionOptions
    {
        /// <summary>
        /// 获取或设置连接的设备地址
        /// </summary>
        public string DeviceId { get; set; }

        public ushort Port { get; set; } = 600;

        /// <summary>
        /// 获取或设置连接类型
        /// </summary>
        public ACPNativeMethods.ConnectionType ConnectionType;

        /// <summary>
        /// 获取或设置发送数据时的超时时间
        /// </summary>
        public int SendTimeoutMS { get; set; } = 1000;

        /// <summary>
        /// 获取或设置接收数据时的超时时间
        /// </summary>
        public int RecTimeoutMS { get; set; } = 1000;

        /// <summary>
        /// 获取或设置是否自动重连
        /// </summary>
        public bool IsReconnection { get; set; } = true;

        public void LoadFromXml(XmlNode xmlNode)
        {
            // A missing IP element leaves DeviceId as an empty string.
            DeviceId = ScadaUtils.GetChildAsString(xmlNode, "IP", "");
        }

        public void SaveToXml(XmlElement xmlElem)
        {
            ScadaUtils.AppendElem(xmlElem, "IP", DeviceId);
        }
    }
}
