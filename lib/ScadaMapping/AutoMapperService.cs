using System.Reflection;
using AutoMapper;

namespace ScadaMapping
{
    /// <summary>
    /// One mapper for the whole process, built from the AutoMapper profiles of the registered
    /// assemblies; registering an assembly with new profiles rebuilds it on the next GetMapper.
    /// </summary>
    public static class AutoMapperService
    {
        private static readonly object sync = new();
        private static readonly HashSet<Assembly> assemblies = [];
        private static readonly List<Type> profileTypes = [];
        private static bool initialized;
        private static IMapper mapper;

        /// <summary>
        /// Registers the profiles of every assembly loaded so far.
        /// </summary>
        public static void Initialize()
        {
            lock (sync)
            {
                initialized = true;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    AddAssembly(assembly);
                }
            }
        }

        /// <summary>
        /// Adds the profiles of the assembly; an assembly is scanned once.
        /// </summary>
        public static void RegisterModules(Assembly assembly)
        {
            lock (sync)
            {
                AddAssembly(assembly);
            }
        }

        /// <summary>
        /// Gets the mapper, initializing the service first if nobody did.
        /// </summary>
        public static IMapper GetMapper()
        {
            lock (sync)
            {
                if (!initialized)
                {
                    Initialize();
                }

                if (mapper == null)
                {
                    var config = new MapperConfiguration(cfg =>
                    {
                        foreach (Type profileType in profileTypes)
                        {
                            cfg.AddProfile(profileType);
                        }
                    });
                    mapper = config.CreateMapper();
                }

                return mapper;
            }
        }

        private static void AddAssembly(Assembly assembly)
        {
            if (assembly == null || assembly.IsDynamic || !assemblies.Add(assembly))
            {
                return;
            }

            // Only assemblies built against AutoMapper can hold profiles.
            string autoMapperName = typeof(Profile).Assembly.GetName().Name;
            if (assembly == typeof(Profile).Assembly ||
                !assembly.GetReferencedAssemblies().Any(n => n.Name == autoMapperName))
            {
                return;
            }

            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            List<Type> found = types.Where(t => typeof(Profile).IsAssignableFrom(t) && t != typeof(Profile) &&
                !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null).ToList();

            if (found.Count > 0)
            {
                profileTypes.AddRange(found);
                mapper = null;
            }
        }
    }
}
