/*
 * Lists the PLC data type names the driver knows, in one shared array.
 */
namespace Scada.Comm.Drivers.DrvAcp
{
    public static class KnownTypes
    {
        /// <summary>
        /// 已知数据类型名数组
        /// </summary>
        public static readonly string[] TypeNames = new string[]
        {
            "BOOL",
            "WORD",
            "DWORD",
            "LWORD",
            "USINT",
            "UINT",
            "UDINT",
            "ULINT",
            "SINT",
            "INT",
            "DINT",
            "LINT",
            "REAL",
            "LREAL",
            "STRING"
        };
    }
}
