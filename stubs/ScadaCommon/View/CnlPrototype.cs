// Stand-in for the SCADA platform's channel prototype: a channel that the Administrator creates for a device.
namespace Scada.Data.Entities
{
    public class CnlPrototype
    {
        public bool Active { get; set; }

        public string Name { get; set; }

        public int CnlTypeID { get; set; }

        public int? DataTypeID { get; set; }

        public int? TagNum { get; set; }

        public string TagCode { get; set; }

        public int? EventMask { get; set; }
    }
}
