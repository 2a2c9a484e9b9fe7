// Stand-in for the ACP client library's plcopen value types (a device library, not served here): the types that the driver names.
using System.Globalization;

namespace sinsegye.acpsharp.plcopen
{
    /// <summary>A value of a controller variable.</summary>
    public interface IPlcOpenType
    {
    }

    public class BOOL : AcpSharp.Sim.PlcValue<bool>, IPlcOpenType
    {
        public BOOL() { }
        public BOOL(bool value) { Value = value; }
        internal override string Format() => Value ? "TRUE" : "FALSE";
        internal override void Parse(string text) => Value = text == "1" || (text != "0" && bool.Parse(text));
    }

    public class STRING : AcpSharp.Sim.PlcValue<string>, IPlcOpenType
    {
        public STRING() { Value = ""; }
        public STRING(string value) { Value = value; }
    }

    // Numeric types: the double constructor narrows to the type's own width and throws on overflow.
    public class BYTE : AcpSharp.Sim.PlcValue<byte>, IPlcOpenType { public BYTE() { } public BYTE(double value) { Value = checked((byte)value); } }
    public class WORD : AcpSharp.Sim.PlcValue<ushort>, IPlcOpenType { public WORD() { } public WORD(double value) { Value = checked((ushort)value); } }
    public class DWORD : AcpSharp.Sim.PlcValue<uint>, IPlcOpenType { public DWORD() { } public DWORD(double value) { Value = checked((uint)value); } }
    public class LWORD : AcpSharp.Sim.PlcValue<ulong>, IPlcOpenType { public LWORD() { } public LWORD(double value) { Value = checked((ulong)value); } }
    public class USINT : AcpSharp.Sim.PlcValue<byte>, IPlcOpenType { public USINT() { } public USINT(double value) { Value = checked((byte)value); } }
    public class UINT : AcpSharp.Sim.PlcValue<ushort>, IPlcOpenType { public UINT() { } public UINT(double value) { Value = checked((ushort)value); } }
    public class UDINT : AcpSharp.Sim.PlcValue<uint>, IPlcOpenType { public UDINT() { } public UDINT(double value) { Value = checked((uint)value); } }
    public class ULINT : AcpSharp.Sim.PlcValue<ulong>, IPlcOpenType { public ULINT() { } public ULINT(double value) { Value = checked((ulong)value); } }
    public class SINT : AcpSharp.Sim.PlcValue<sbyte>, IPlcOpenType { public SINT() { } public SINT(double value) { Value = checked((sbyte)value); } }
    public class INT : AcpSharp.Sim.PlcValue<short>, IPlcOpenType { public INT() { } public INT(double value) { Value = checked((short)value); } }
    public class DINT : AcpSharp.Sim.PlcValue<int>, IPlcOpenType { public DINT() { } public DINT(double value) { Value = checked((int)value); } }
    public class LINT : AcpSharp.Sim.PlcValue<long>, IPlcOpenType { public LINT() { } public LINT(double value) { Value = checked((long)value); } }
    public class REAL : AcpSharp.Sim.PlcValue<float>, IPlcOpenType { public REAL() { } public REAL(double value) { Value = (float)value; } }
    public class LREAL : AcpSharp.Sim.PlcValue<double>, IPlcOpenType { public LREAL() { } public LREAL(double value) { Value = value; } }
}

namespace AcpSharp.Sim
{
    /// <summary>The value of a plcopen type and its text in the simulated controller's file.</summary>
    public abstract class PlcValue<T> : ISimValue
    {
        public T Value { get; set; }

        internal virtual string Format() => Convert.ToString(Value, CultureInfo.InvariantCulture);

        internal virtual void Parse(string text) =>
            Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);

        string ISimValue.Format() => Format();
        void ISimValue.Parse(string text) => Parse(text);
    }

    internal interface ISimValue
    {
        string Format();
        void Parse(string text);
    }
}
