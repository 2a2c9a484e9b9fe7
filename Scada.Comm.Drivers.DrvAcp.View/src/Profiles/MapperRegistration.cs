using System.Runtime.CompilerServices;

using ScadaMapping;

#pragma warning disable CA2255

namespace Scada.Comm.Drivers.DrvAcp.View.Profiles
{
    /// <summary>
    /// Registers this assembly's mapper profiles as soon as the driver view is used, whichever
    /// host loaded it and whenever the mapper service was initialized.
    /// </summary>
    internal static class MapperRegistration
    {
        [ModuleInitializer]
        internal static void Register()
        {
            AutoMapperService.RegisterModules(typeof(DrvAcpViewMapperProfile).Assembly);
        }
    }
}
