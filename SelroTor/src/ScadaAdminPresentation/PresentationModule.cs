using DryIoc;
using XvisualCommon.AutoRegister;

namespace ScadaAdminPresentation
{
    /// <summary>
    /// Module of the presentation part; its attributed types are registered with the assembly that
    /// holds it.
    /// </summary>
    public class PresentationModule : IXvisualModule
    {
        public void Loaded(IContainer container) { }
    }
}

namespace ScadaAdminPresentation.ViewModels
{
    /// <summary>
    /// Named by the global aliases only.
    /// </summary>
    public class GroupEditViewModel { }
}

namespace ScadaAdminPresentationCommon
{
    /// <summary>
    /// Module of the common presentation part, listed after the Administrator's module.
    /// </summary>
    public class PresentationCommonModule : IXvisualModule
    {
        public void Loaded(IContainer container) { }
    }
}

// Namespaces that the module files import.
namespace ScadaAdminPresentation.Dialogs { }
namespace ScadaAdminPresentation.Infrastructure { }
namespace ScadaAdminPresentation.Presentation { }
namespace ScadaAdminPresentation.Services { }
namespace ScadaAdminPresentationCommon.Infrastructure { }
