// Stand-in for the Webstation's channel cache (host code, not rebuilt): the configured channels by number.
using Scada.Web.Records;

namespace Scada.Web.Records
{
    public class ChannelInfo
    {
        public int Number { get; set; }

        /// <summary>The first channel number of the string that this channel is a part of, 0 if none.</summary>
        public int StartNumber { get; set; }

        /// <summary>The channel carries a further part of a string that starts at StartNumber.</summary>
        public bool IsSubChannelInString { get; set; }
    }
}

namespace Scada.Web.Services
{
    public class ChannelInfoCache
    {
        public ChannelInfoCache(IEnumerable<ChannelInfo> channels)
        {
            Channels = (channels ?? []).ToDictionary(c => c.Number);
        }

        public IReadOnlyDictionary<int, ChannelInfo> Channels { get; }
    }
}
