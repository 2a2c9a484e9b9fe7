// Replacement for DryIoc (not served here): the container, with the rules that Prism's DryIoc setup turns on.
using System.Reflection;

namespace DryIoc;

public interface IResolver
{
    object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved);
    IEnumerable<object> ResolveMany(Type serviceType);
}

public interface IResolverContext : IResolver { }

public interface IRegistrator
{
    void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered);
    bool IsRegistered(Type serviceType, object serviceKey = null);
}

/// <summary>
/// Unlike DryIoc's IContainer, this one does not implement IDisposable, so shared instances that it
/// built are never disposed.
/// </summary>
public interface IContainer : IRegistrator, IResolverContext { }

/// <summary>
/// Resolves the last unkeyed registration of a type (or the one with the given key), builds through the
/// public constructor with the most parameters that can all be resolved, builds an unregistered concrete
/// class as a transient, answers IContainer/IResolverContext/IResolver with itself, and applies the
/// matching decorators on every resolve.
/// </summary>
public class Container : IContainer
{
    private readonly Dictionary<Type, List<(object key, Factory factory)>> services = new();
    private readonly List<(Type serviceType, Factory factory)> decorators = new();
    private readonly object sync = new();
    [ThreadStatic] private static HashSet<Type> building;

    public void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered)
    {
        lock (sync)
        {
            if (factory.Setup.IsDecorator)
            {
                decorators.Add((serviceType, factory));
                return;
            }
            if (!services.TryGetValue(serviceType, out var list))
            {
                services[serviceType] = list = new();
            }
            var mode = ifAlreadyRegistered ?? IfAlreadyRegistered.AppendNotKeyed;
            var same = list.FindAll(x => Equals(x.key, serviceKey));
            if (same.Count > 0)
            {
                switch (mode)
                {
                    case IfAlreadyRegistered.Keep:
                        return;
                    case IfAlreadyRegistered.Replace:
                        list.RemoveAll(x => Equals(x.key, serviceKey));
                        break;
                    case IfAlreadyRegistered.AppendNewImplementation when serviceKey == null:
                        if (same.Exists(x => x.factory.ImplementationType != null && x.factory.ImplementationType == factory.ImplementationType))
                        {
                            return;
                        }
                        break;
                    case IfAlreadyRegistered.AppendNotKeyed when serviceKey == null:
                        break;
                    default:
                        throw new ContainerException($"Unable to register {serviceType} with key {serviceKey ?? "(none)"}: it is already registered.");
                }
            }
            list.Add((serviceKey, factory));
        }
    }

    public bool IsRegistered(Type serviceType, object serviceKey = null) => FindFactory(serviceType, serviceKey) != null;

    public object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved)
    {
        var factory = FindFactory(serviceType, serviceKey);
        if (factory == null)
        {
            if (serviceKey == null && serviceType.IsInstanceOfType(this))
            {
                return this;
            }
            if (serviceKey == null && IsConcrete(serviceType))
            {
                factory = new Factory { ImplementationType = serviceType, Reuse = Reuse.Transient };
            }
            else if (ifUnresolved == IfUnresolved.Throw)
            {
                throw new ContainerException($"Unable to resolve {serviceType}{(serviceKey == null ? "" : " with key " + serviceKey)}: it is not registered.");
            }
            else
            {
                return null;
            }
        }
        return Decorate(Get(factory, serviceType, serviceKey), serviceType, serviceKey);
    }

    public IEnumerable<object> ResolveMany(Type serviceType)
    {
        List<(object key, Factory factory)> all;
        lock (sync)
        {
            all = services.TryGetValue(serviceType, out var list) ? list.ToList() : [];
        }
        // The result is built eagerly into an array, so every instance is created at this call;
        // DryIoc's ResolveMany returns a lazy sequence by default.
        return all.Select(x => Decorate(Get(x.factory, serviceType, x.key), serviceType, x.key)).ToArray();
    }

    private Factory FindFactory(Type serviceType, object serviceKey)
    {
        lock (sync)
        {
            return services.TryGetValue(serviceType, out var list)
                ? list.FindLast(x => Equals(x.key, serviceKey)).factory
                : null;
        }
    }

    private static bool IsConcrete(Type type) =>
        type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
        && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructors().Length > 0;

    private object Get(Factory factory, Type serviceType, object serviceKey)
    {
        if (!Reuse.IsShared(factory.Reuse))
        {
            return Create(factory, serviceType, serviceKey);
        }
        lock (factory)
        {
            if (!factory.HasInstance)
            {
                factory.Instance = Create(factory, serviceType, serviceKey);
                factory.HasInstance = true;
            }
            return factory.Instance;
        }
    }

    private object Create(Factory factory, Type serviceType, object serviceKey)
    {
        if (factory.Delegate != null)
        {
            return factory.Delegate(this);
        }
        var type = factory.ImplementationType;
        building ??= new();
        if (!building.Add(type))
        {
            throw new ContainerException($"Recursive dependency: {type} needs itself.");
        }
        try
        {
            var request = new Request(serviceType, serviceKey, this);
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, factory.Made, request)))
                ?? throw new ContainerException($"Unable to build {type}: no public constructor has only resolvable parameters.");
            return ctor.Invoke(Arguments(ctor.GetParameters(), factory.Made?.Parameters, request, null));
        }
        finally
        {
            building.Remove(type);
        }
    }

    /// <summary>
    /// Func, Lazy and IEnumerable parameters get no wrapper handling here. Func is a delegate, so
    /// it is never built unless registered. Lazy is built like any concrete class. IEnumerable of a
    /// type resolves only when registered itself. DryIoc builds all three wrappers on demand
    /// without a registration.
    /// </summary>
    private bool CanResolve(ParameterInfo p, Made made, Request request) =>
        p.HasDefaultValue || made?.Parameters?.TryGet(p.ParameterType, request, out _) == true
        || IsRegistered(p.ParameterType) || p.ParameterType.IsInstanceOfType(this) || IsConcrete(p.ParameterType);

    /// <summary>The decorated instance goes to the first parameter that can take it, custom values to the
    /// parameters of their type, and every other parameter is resolved (its default when it has one and
    /// nothing is registered).</summary>
    private object[] Arguments(ParameterInfo[] parameters, ParameterSelector custom, Request request, object decorated)
    {
        var args = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            var p = parameters[i];
            if (decorated != null && p.ParameterType.IsInstanceOfType(decorated))
            {
                args[i] = decorated;
                decorated = null;
            }
            else if (custom != null && custom.TryGet(p.ParameterType, request, out var value))
            {
                args[i] = value;
            }
            else
            {
                args[i] = Resolve(p.ParameterType, null, p.HasDefaultValue ? IfUnresolved.ReturnDefault : IfUnresolved.Throw)
                    ?? (p.HasDefaultValue ? p.DefaultValue : null);
            }
        }
        return args;
    }

    private object Decorate(object instance, Type serviceType, object serviceKey)
    {
        List<(Type serviceType, Factory factory)> all;
        lock (sync)
        {
            all = decorators.ToList();
        }
        var request = new Request(serviceType, serviceKey, this);
        foreach (var (decoratedType, factory) in all)
        {
            if ((decoratedType == serviceType || decoratedType == typeof(object))
                && factory.Setup.Condition?.Invoke(request) != false)
            {
                var method = factory.Made.FactoryMethod(request);
                instance = method.Invoke(null, Arguments(method.GetParameters(), factory.Made.Parameters, request, instance));
            }
        }
        return instance;
    }
}
