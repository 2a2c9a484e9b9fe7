// Replacement for Prism.Core (not served here): the container contracts and the container locator.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);
}

public interface IContainerRegistry
{
    IContainerRegistry RegisterSingleton(Type from, Type to);
}

public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

public interface IContainerExtension<out TContainer> : IContainerExtension
{
    TContainer Instance { get; }
}

/// <summary>The application's container, set once when the application starts.</summary>
public static class ContainerLocator
{
    public static IContainerExtension Current { get; private set; }

    public static IContainerProvider Container => Current;

    public static void SetContainerExtension(IContainerExtension containerExtension) => Current = containerExtension;
}

public static class IContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
}
