/*
 * Builds a lookup from numeric type codes to the names in KnownTypes.TypeNames once, in the static
 * constructor, and resolves codes against it.
 */
#pragma warning disable CA1416

using Scada.Comm.Drivers.DrvAcp.Common;

namespace Scada.Comm.Drivers.DrvAcp.View.Extensions
{
    public static class AcpDataTypeHelper
    {
        static AcpDataTypeHelper()
        {
            DataTypes = [];
            for (uint i = 0; i < KnownTypes.TypeNames.Length; i++)
            {
                DataTypes[i] = KnownTypes.TypeNames[i];
            }
        }


        public static Dictionary<uint, string> DataTypes { get; }

        /// <summary>
        /// An unknown code throws instead of returning null; with five names, codes 0 to 4 resolve
        /// and 5 throws.
        /// </summary>
        public static string GetDataTypeByInt(uint i)
        {
            if (!DataTypes.TryGetValue(i, out var result))
            {
                throw new NotSupportedException("The data type is not supported on the client side. Please check the acp version.");
            }

            return result;
        }
    }
}
