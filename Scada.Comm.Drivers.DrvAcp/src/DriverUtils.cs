/*
 * Holds the driver code used in config file names and a case-insensitive check of a type name
 * against a .NET type.
 */
using System;

namespace Scada.Comm.Drivers.DrvAcp
{
    public static class DriverUtils
    {
        /// <summary>
        /// 驱动代码
        /// </summary>
        public const string DriverCode = "DrvAcp";

        public static bool DataTypeEquals(string dataTypeName, Type type)
        {
            // A null type gives false; "system.int32" matches typeof(int).
            return type != null && string.Equals(dataTypeName, type.FullName,
                StringComparison.OrdinalIgnoreCase);
        }

    }
}
