using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using DryIoc;
using XvisualCommon.Language;
using XvisualCommon.Misc;

namespace SelroTor.Tests.IDE
{
    /// <summary>
    /// What the IDE's start gives the classes under test: the program's container with the language
    /// dictionaries loaded, as App.RegisterTypes does.
    /// </summary>
    internal static class IdeHost
    {
        private static readonly Lazy<Container> container = new(() =>
        {
            var c = new Container();
            var languageManager = new LanguageManager(c, null);
            languageManager.LoadAllResources();
            c.RegisterInstance<ILanguageManager>(languageManager);
            return c;
        });

        private static readonly Lazy<Assembly> presentationCore = new(() => Lend("PresentationCore", ["System.Windows.UIElement"], []));

        private static readonly Lazy<Assembly> presentationFramework =
            new(() => Lend("PresentationFramework", ["System.Windows.FrameworkElement"], ["System.Windows.Data.IValueConverter"]));

        private static readonly Lazy<Assembly> windowsForms = new(() => Lend("System.Windows.Forms", ["System.Windows.Forms.Control"], [], control =>
        {
            var invokeRequired = control.DefineMethod("get_InvokeRequired", MethodAttributes.Public, typeof(bool), Type.EmptyTypes).GetILGenerator();
            invokeRequired.Emit(OpCodes.Ldc_I4_0);
            invokeRequired.Emit(OpCodes.Ret);
            control.DefineMethod("Invoke", MethodAttributes.Public, null, [typeof(Action)]).GetILGenerator().Emit(OpCodes.Ret);
        }));

        private static Assembly Lend(string assemblyName, string[] classNames, string[] interfaceNames, Action<TypeBuilder>? addMembers = null)
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(assemblyName), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule(assemblyName);
            foreach (string name in classNames)
            {
                var type = module.DefineType(name, TypeAttributes.Public | TypeAttributes.Class);
                addMembers?.Invoke(type);
                type.CreateType();
            }
            foreach (string name in interfaceNames)
                module.DefineType(name, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
            return assembly;
        }

        public static Container Start()
        {
            IOCHelper.Container = container.Value;
            return container.Value;
        }

        /// <summary>
        /// The IDE's contracts constrain a type parameter to the desktop runtime's UIElement, the dock manager
        /// one to its FrameworkElement, and the scheme editor's handler takes a WinForms Control, so loading
        /// them asks for PresentationCore, PresentationFramework and System.Windows.Forms, which this runtime
        /// lacks: the test run lends each an assembly holding those empty types alone (and an empty converter
        /// interface); the Control holds empty InvokeRequired and Invoke(Action), which the handler's image
        /// event names. No desktop code runs.
        /// </summary>
        [ModuleInitializer]
        internal static void LendDesktopAssemblies() =>
            AppDomain.CurrentDomain.AssemblyResolve += (_, e) => new AssemblyName(e.Name).Name switch
            {
                "PresentationCore" => presentationCore.Value,
                "PresentationFramework" => presentationFramework.Value,
                "System.Windows.Forms" => windowsForms.Value,
                _ => null
            };
    }
}
