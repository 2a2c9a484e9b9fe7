// Replacement for DryIoc (not served here): reuses, setups, factory methods and the extension methods that register.
using System.Reflection;

namespace DryIoc;

/// <summary>
/// Each Register or RegisterDelegate call builds one Factory and passes it, with the service type
/// and key, to the registrator. RegisterMany and RegisterInstanceMany hand the same Factory to
/// several service types, so those types share its instance. IReuse is an empty marker here,
/// whereas DryIoc's IReuse has members of its own.
/// </summary>
public interface IReuse { }

/// <summary>Transient builds on every resolve; Singleton and Scoped keep one instance per registration
/// (no scope is ever opened here, so a scoped service lives in the container like a singleton).</summary>
public static class Reuse
{
    public static readonly IReuse Transient = new Kind(false);
    public static readonly IReuse Singleton = new Kind(true);
    /// <summary>
    /// DryIoc's own Scoped reuse needs an open scope and throws when a scoped service is resolved
    /// outside one.
    /// </summary>
    public static readonly IReuse Scoped = new Kind(true);

    internal static bool IsShared(IReuse reuse) => reuse is Kind { Shared: true };

    private sealed record Kind(bool Shared) : IReuse;
}

public enum IfAlreadyRegistered { AppendNotKeyed, Throw, Keep, Replace, AppendNewImplementation }

public enum IfUnresolved { Throw, ReturnDefault, ReturnDefaultIfNotRegistered }

/// <summary>
/// Takes only a message here; DryIoc's ContainerException also carries an error code.
/// </summary>
public sealed class ContainerException(string message) : InvalidOperationException(message);

/// <summary>What is being resolved, as a decorator's condition and factory-method selector see it.</summary>
public sealed class Request(Type serviceType, object serviceKey, IContainer container)
{
    public Type ServiceType { get; } = serviceType;
    public object ServiceKey { get; } = serviceKey;
    public IContainer Container { get; } = container;
}

public class Setup
{
    public static readonly Setup Default = new();
    public bool IsDecorator { get; private init; }
    public Func<Request, bool> Condition { get; private init; }

    /// <summary>A decorator applies to each resolve of its service type (of any service when registered
    /// as object) for which the condition holds.</summary>
    public static Setup DecoratorWith(Func<Request, bool> condition = null) => new() { IsDecorator = true, Condition = condition };
}

/// <summary>Custom values for constructor or factory-method parameters, chosen by parameter type.</summary>
public sealed class ParameterSelector
{
    private readonly (Type type, Func<Request, object> value)[] rules;

    internal ParameterSelector((Type, Func<Request, object>)[] rules) => this.rules = rules;

    public ParameterSelector Type<T>(Func<Request, T> getCustomValue) =>
        new([.. rules, (typeof(T), r => getCustomValue(r))]);

    internal bool TryGet(System.Type parameterType, Request request, out object value)
    {
        foreach (var (type, get) in rules)
        {
            if (type == parameterType)
            {
                value = get(request);
                return true;
            }
        }
        value = null;
        return false;
    }
}

public static class Parameters
{
    public static ParameterSelector Of => new([]);
}

/// <summary>How a service is made: a static factory method chosen per request, and parameter rules.</summary>
public sealed class Made
{
    internal Func<Request, MethodInfo> FactoryMethod { get; private init; }
    internal ParameterSelector Parameters { get; private init; }

    public static Made Of(Func<Request, MethodInfo> factoryMethod, ParameterSelector parameters = null) =>
        new() { FactoryMethod = factoryMethod, Parameters = parameters };
}

/// <summary>One registration: an implementation type, a delegate, an instance or a factory method, with its reuse.
/// A registration made for several service types shares its singleton between them.</summary>
public sealed class Factory
{
    internal Type ImplementationType { get; init; }
    internal Func<IResolverContext, object> Delegate { get; init; }
    internal IReuse Reuse { get; init; }
    internal Made Made { get; init; }
    internal Setup Setup { get; init; } = Setup.Default;
    internal object Instance { get; set; }
    internal bool HasInstance { get; set; }
}

public static class Registrator
{
    public static void Register(this IRegistrator registrator, Type serviceAndMayBeImplementationType, IReuse reuse = null,
        Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.Register(serviceAndMayBeImplementationType, serviceAndMayBeImplementationType, reuse, made, setup, ifAlreadyRegistered, serviceKey);

    public static void Register(this IRegistrator registrator, Type serviceType, Type implementationType, IReuse reuse = null,
        Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.Register(new Factory { ImplementationType = implementationType, Reuse = reuse, Made = made, Setup = setup ?? Setup.Default },
            serviceType, serviceKey, ifAlreadyRegistered);

    public static void Register<TService, TImplementation>(this IRegistrator registrator, IReuse reuse = null, Made made = null,
        Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) where TImplementation : TService =>
        registrator.Register(typeof(TService), typeof(TImplementation), reuse, made, setup, ifAlreadyRegistered, serviceKey);

    public static void Register<TService>(this IRegistrator registrator, IReuse reuse = null, Made made = null,
        Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.Register(typeof(TService), typeof(TService), reuse, made, setup, ifAlreadyRegistered, serviceKey);

    public static void RegisterMany(this IRegistrator registrator, Type[] serviceTypes, Type implementationType, IReuse reuse = null,
        Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
    {
        var factory = new Factory { ImplementationType = implementationType, Reuse = reuse, Made = made, Setup = setup ?? Setup.Default };
        foreach (var serviceType in serviceTypes)
        {
            registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered);
        }
    }

    public static void RegisterInstance<T>(this IRegistrator registrator, T instance,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.RegisterInstanceMany([typeof(T)], instance, ifAlreadyRegistered, serviceKey);

    public static void RegisterInstance(this IRegistrator registrator, Type serviceType, object instance,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.RegisterInstanceMany([serviceType], instance, ifAlreadyRegistered, serviceKey);

    public static void RegisterInstanceMany(this IRegistrator registrator, Type[] serviceTypes, object instance,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
    {
        var factory = new Factory { Instance = instance, HasInstance = true, Reuse = Reuse.Singleton };
        foreach (var serviceType in serviceTypes)
        {
            registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered);
        }
    }

    public static void RegisterDelegate(this IRegistrator registrator, Type serviceType, Func<IResolverContext, object> factoryDelegate,
        IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.Register(new Factory { Delegate = factoryDelegate, Reuse = reuse, Setup = setup ?? Setup.Default },
            serviceType, serviceKey, ifAlreadyRegistered);

    public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<IResolverContext, TService> factoryDelegate,
        IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.RegisterDelegate(typeof(TService), r => factoryDelegate(r), reuse, setup, ifAlreadyRegistered, serviceKey);

    public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<TService> factoryDelegate,
        IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
        registrator.RegisterDelegate(typeof(TService), _ => factoryDelegate(), reuse, setup, ifAlreadyRegistered, serviceKey);

    public static bool IsRegistered<TService>(this IRegistrator registrator, object serviceKey = null) =>
        registrator.IsRegistered(typeof(TService), serviceKey);
}

public static class Resolver
{
    public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
        (TService)resolver.Resolve(typeof(TService), null, ifUnresolved);

    public static TService Resolve<TService>(this IResolver resolver, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
        (TService)resolver.Resolve(typeof(TService), serviceKey, ifUnresolved);

    public static object Resolve(this IResolver resolver, Type serviceType, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
        resolver.Resolve(serviceType, null, ifUnresolved);

    public static object Resolve(this IResolver resolver, Type serviceType, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
        resolver.Resolve(serviceType, serviceKey, ifUnresolved);

    /// <summary>
    /// Resolves every match at once into an array; DryIoc's ResolveMany by default returns a lazy
    /// enumerable that resolves as it is iterated.
    /// </summary>
    public static IEnumerable<TService> ResolveMany<TService>(this IResolver resolver) =>
        resolver.ResolveMany(typeof(TService)).Cast<TService>().ToArray();
}
