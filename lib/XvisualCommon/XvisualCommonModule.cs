using DryIoc;
using XvisualCommon.AutoRegister;

namespace XvisualCommon
{
    /// <summary>
    /// First module of the program: registering it registers this assembly's attributed services
    /// (the command center, the image assets manager, the users and roles services).
    /// </summary>
    public class XvisualCommonModule : IXvisualModule
    {
        public void Loaded(IContainer container) { }
    }
}
