// Stand-in for the SCADA platform's channel data helpers (host code, not rebuilt): the value of a channel by its payload type.
using Scada.Data.Models;
using Scada.Transport;

namespace Scada.Comm.Extensions
{
    public static class CnlDataExtension
    {
        /// <summary>Returns the channel's value, the text for a text channel, and sets the payload type found.</summary>
        public static object Get(CnlData cnlData, ref PayloadType payloadType)
        {
            payloadType = cnlData.Text == null ? PayloadType.Double : PayloadType.Text;
            return payloadType == PayloadType.Text ? cnlData.Text : cnlData.Val;
        }
    }
}

namespace Scada.Transport
{
    /// <summary>How a channel's value is carried.</summary>
    public enum PayloadType
    {
        Double,
        Text
    }
}
