// Stand-in for the SCADA platform's configuration database entities: the rows and fields that the IDE and the scheme editor read.
namespace Scada.Data.Entities
{
    /// <summary>A role; DefaultPage holds "/" and the Guid of the view that the role opens first.</summary>
    public class Role
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public string Descr { get; set; }
        public string DefaultPage { get; set; }
    }

    /// <summary>A user, who may hold several roles.</summary>
    public class User
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Password { get; set; }
        public bool Enabled { get; set; }
        public string Descr { get; set; }
        public List<int> Roles { get; set; } = new();
    }

    /// <summary>A channel.</summary>
    public class Cnl
    {
        public int CnlNum { get; set; }
        public bool Active { get; set; }
        public string Name { get; set; }
        public int? DataTypeID { get; set; }
        public int CnlTypeID { get; set; }
        public int? DeviceNum { get; set; }
        public string TagCode { get; set; }
    }

    /// <summary>A channel type.</summary>
    public class CnlType
    {
        public int CnlTypeID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A data type.</summary>
    public class DataType
    {
        public int DataTypeID { get; set; }
        public string Name { get; set; }
    }
}
