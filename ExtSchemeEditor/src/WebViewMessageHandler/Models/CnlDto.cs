namespace WebViewMessageHandler.Models
{
    /// <summary>
    /// A channel as the scheme editor sees it.
    /// </summary>
    public class CnlDto
    {
        public int CnlNum { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public int? DataTypeID { get; set; }
        /// <summary>
        /// The channel type ID, which decides the component the editor renders for the channel.
        /// </summary>
        public int ChannelType { get; set; }
        public int? DeviceNum { get; set; }
        public string TagCode { get; set; }
    }
}
