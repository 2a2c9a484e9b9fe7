// Stand-in for the SCADA platform's localization (host code, not rebuilt): the language flag that the driver reads.
namespace Scada.Lang
{
    public static partial class Locale
    {
        /// <summary>The stand-in host runs in English.</summary>
        public static bool IsRussian { get; }
    }
}
