/*
 * Attribute-driven registration into a DryIoc container. For each module type, the module's
 * assembly is scanned in three passes: RegisterAsService types, then RegisterAsCommand types, then
 * RegisterAsView types. After that, the module is instantiated and its Loaded hook is called with
 * the container. Commands become keyed singletons with optional keyboard shortcuts.
 * FrameworkElement views get a decorator that sets their DataContext to the view model named in
 * their attribute.
 */
using AutoMapper;
using DryIoc;
using IContainer = DryIoc.IContainer;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;


namespace SelroTor.Infrastructure
{
    public static class RegisterExt
    {
        /// <summary>
        /// Scans the whole assembly of each module type; types that do not implement
        /// IXvisualModule are skipped silently, and passing two modules from one assembly
        /// registers its types once.
        /// </summary>
        public static void RegisterModules(this IContainer container, params Type[] modules)
        {
            var scanned = new HashSet<Assembly>();
            foreach (var moduleType in modules)
            {
                if (typeof(IXvisualModule).IsAssignableFrom(moduleType))
                {
                    var assembly = Assembly.GetAssembly(moduleType);
                    // HashSet.Add returns false for an assembly seen before, which leaves an empty
                    // type list. Each module's Loaded hook still runs.
                    var types = scanned.Add(assembly) ? assembly.GetTypes() : Type.EmptyTypes;

                    // Services are registered before commands because RegisterCommand may resolve
                    // ICommandCenter to add a shortcut, and that resolve happens right then.
                    foreach (var type in types)
                    {
                        var serviceAttr = type.GetCustomAttribute<RegisterAsServiceAttribute>();
                        if (serviceAttr != null)
                        {
                            RegisterService(container, type, serviceAttr);
                        }
                    }
                    foreach (var type in types)
                    {
                        var cmdAttr = type.GetCustomAttribute<RegisterAsCommandAttribute>();
                        if (cmdAttr != null)
                        {
                            RegisterCommand(container, type, cmdAttr);
                        }
                    }
                    foreach (var type in types)
                    {
                        var viewAttr = type.GetCustomAttribute<RegisterAsViewAttribute>();
                        if (viewAttr != null)
                        {
                            RegisterView(container, type, viewAttr);
                        }
                    }

                    // Needs a public parameterless constructor. Loaded is called only after the
                    // assembly's types are registered, so it can resolve them.
                    var modInstance = Activator.CreateInstance(moduleType) as IXvisualModule;

                    modInstance.Loaded(container);
                }
            }
        }

        /// <summary>
        /// The concrete type and every listed interface share one registration. For example,
        /// ProjectCore with Singleton and IProjectCore resolves to the same instance through either
        /// type.
        /// </summary>
        private static void RegisterService(this IContainer container, Type type, RegisterAsServiceAttribute attr)
        {
            List<Type> serviceTypes = new List<Type>();
            serviceTypes.Add(type);

            if (attr?.InterfaceTypes?.Any() == true)
            {
                serviceTypes.AddRange(attr.InterfaceTypes);
            }

            switch (attr.Lifetime)
            {
                case Lifetime.Transient:
                    container.RegisterMany(serviceTypes.ToArray(), type, reuse: Reuse.Transient);
                    break;
                case Lifetime.Singleton:
                    container.RegisterMany(serviceTypes.ToArray(), type, reuse: Reuse.Singleton);
                    break;
                case Lifetime.Scoped:
                    container.RegisterMany(serviceTypes.ToArray(), type, reuse: Reuse.Scoped);
                    break;
                // Any Lifetime value outside Transient, Singleton and Scoped throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The command type is a singleton, and it is also exposed as IXvisualCommand under the
        /// attribute key, so a command can be looked up by key or by type.
        /// </summary>
        private static void RegisterCommand(this IContainer container, Type type, RegisterAsCommandAttribute attr)
        {
            container.Register(type, reuse: Reuse.Singleton);
            // The delegate resolves the command's own singleton registration. The keyed
            // IXvisualCommand lookup therefore returns the same object as resolving by type.
            container.RegisterDelegate(typeof(IXvisualCommand), r
                    => new Lazy<IXvisualCommand>(() => (IXvisualCommand)r.Resolve(type)).Value,
                    reuse: Reuse.Singleton,
                    ifAlreadyRegistered: default,
                    serviceKey: attr.Key);

            if (attr.Shortcut != null)
            {
                // Converts a shortcut string into a KeyGesture and registers it with the command
                // center under the same key as the command.
                if (new KeyGestureConverter().ConvertFromString(attr.Shortcut) is KeyGesture keyGesture)
                {
                    container.Resolve<ICommandCenter>().RegisterShortcut(attr.Key, keyGesture);
                }
            }
        }

        private static void RegisterView(this IContainer container, Type type, RegisterAsViewAttribute attr)
        {
            if (typeof(FrameworkElement).IsAssignableFrom(type))
            {
                container.Register(type);
                // Registers a decorator that applies only when the requested service type is this
                // view type. It calls DecorateView closed over that type and supplies the
                // container as its IResolverContext argument.
                container.Register<object>(
                    made: Made.Of(
                        request => typeof(ViewDecoratorHelper).GetMethod(nameof(ViewDecoratorHelper.DecorateView)).MakeGenericMethod(new Type[] { request.ServiceType })
                        , parameters: Parameters.Of
                            .Type<IResolverContext>(request => request.Container)
                    ),
                    setup: Setup.DecoratorWith(request => request.ServiceType == type));
            }
            else
            {
                // Types that are not FrameworkElements get a plain registration with no decorator.
                container.Register(type);
            }
        }

        /// <summary>
        /// Registers each concrete AutoMapper Profile subtype as an additional Profile singleton.
        /// It then builds one MapperConfiguration from every registered Profile and registers both
        /// that configuration and the mapper it creates. When no profiles are found, nothing is
        /// registered.
        /// </summary>
        private static void RegisterAutoMapperProfiles(this IContainer container, Type[] types)
        {
            var profiles = types.Where(t =>
                typeof(Profile).IsAssignableFrom(t) &&
                !t.IsAbstract &&
                !t.IsInterface
            );
            foreach (var profileType in profiles)
            {
                container.Register(typeof(Profile), profileType,
                    reuse: Reuse.Singleton,
                    ifAlreadyRegistered: IfAlreadyRegistered.AppendNewImplementation
                );
            }
            if (profiles.Any())
            {
                var allProfiles = container.ResolveMany<Profile>();
                var config = new MapperConfiguration(
                    cfg => { cfg.AddProfiles(allProfiles); }
                );
                container.RegisterInstance(config);
                container.RegisterInstance(config.CreateMapper());
            }
        }

    }

    static class ViewDecoratorHelper
    {
        /// <summary>
        /// Reads RegisterAsView from the view's runtime type. When that attribute names a view
        /// model type, the view model is resolved and set as DataContext. Otherwise the view is
        /// returned unchanged.
        /// </summary>
        public static T DecorateView<T>(T view, IResolverContext ctx) where T : FrameworkElement
        {
            var attr = view.GetType().GetCustomAttribute<RegisterAsViewAttribute>();
            var viewModelType = attr?.ViewModelType;
            if (viewModelType is not null)
            {
                view.DataContext = ctx.Resolve(viewModelType);
            }

            return view;
        }
    }
}
