// Stand-in for SCADA platform namespaces that the IDE and the scheme editor import and use nothing from: each holds only a marker.
namespace Scada.Extension
{
    internal static class NamespaceMarker
    {
    }
}

namespace Scada.CustomDataExt.Consts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Scada.CustomDataExt.Enums
{
    internal static class NamespaceMarker
    {
    }
}

namespace ScadaCommon
{
    internal static class NamespaceMarker
    {
    }
}
