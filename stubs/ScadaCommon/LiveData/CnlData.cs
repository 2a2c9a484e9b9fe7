// Stand-in for the SCADA platform's channel data (host code, not rebuilt): the current value and status of one channel.
namespace Scada.Data.Models
{
    public struct CnlData
    {
        public CnlData(double val, int stat, string text = null)
        {
            Val = val;
            Stat = stat;
            Text = text;
        }

        public double Val { get; set; }

        public int Stat { get; set; }

        /// <summary>The value of a text channel, null for a numeric one.</summary>
        public string Text { get; set; }
    }
}
