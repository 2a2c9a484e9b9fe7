// Stand-in for the SCADA platform's channel and data type identifiers: the ones the driver view uses.
namespace Scada.Data.Const
{
    public static class CnlTypeID
    {
        public const int InputOutput = 2;
        public const int Output = 5;
    }

    public static class DataTypeID
    {
        public const int Double = 0;
    }
}
