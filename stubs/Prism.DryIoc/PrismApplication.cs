// Replacement for Prism.DryIoc (not served here): PrismApplication on a DryIoc container, and GetContainer.
using System.Windows.Markup;
using global::DryIoc;
using Prism.Container.DryIoc;
using Prism.Ioc;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        /// <summary>
        /// Builds the container with DryIoc's default rules and offers no CreateContainerRules
        /// hook, unlike Prism, which builds it from DryIocContainerExtension.DefaultRules.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() =>
            new DryIocContainerExtension(new global::DryIoc.Container());
    }
}

namespace Prism.Container.DryIoc
{
    /// <summary>Prism's container contracts served by one DryIoc container.</summary>
    public class DryIocContainerExtension(IContainer instance) : IContainerExtension<IContainer>
    {
        public IContainer Instance { get; } = instance;

        public object Resolve(Type type) => Instance.Resolve(type);

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Singleton);
            return this;
        }
    }
}

namespace Prism.Ioc
{
    public static class PrismIocExtensions
    {
        public static IContainer GetContainer(this IContainerRegistry containerRegistry) =>
            ((IContainerExtension<IContainer>)containerRegistry).Instance;

        public static IContainer GetContainer(this IContainerProvider containerProvider) =>
            ((IContainerExtension<IContainer>)containerProvider).Instance;
    }
}
