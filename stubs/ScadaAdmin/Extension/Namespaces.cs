// Stand-in for the Administrator's extensions namespace, which the driver view imports and uses nothing from.
namespace Scada.Admin.Extensions
{
    internal static class DriverViewNamespaceMarker
    {
    }
}
