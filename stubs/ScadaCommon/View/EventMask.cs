// Stand-in for the SCADA platform's channel event mask: flags packed into one integer.
namespace Scada.Data.Models
{
    public class EventMask
    {
        private const int EnabledBit = 1;
        private const int StatusChangeBit = 2;
        private const int CommandBit = 4;

        public bool Enabled { get; set; }

        public bool StatusChange { get; set; }

        public bool Command { get; set; }

        public int Value => (Enabled ? EnabledBit : 0) | (StatusChange ? StatusChangeBit : 0) | (Command ? CommandBit : 0);
    }
}
