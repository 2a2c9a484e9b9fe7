using DryIoc;

namespace XvisualCommon.Misc
{
    /// <summary>
    /// The program's container, for code that is not built by it.
    /// </summary>
    public static class IOCHelper
    {
        public static IContainer Container { get; set; }
    }
}
