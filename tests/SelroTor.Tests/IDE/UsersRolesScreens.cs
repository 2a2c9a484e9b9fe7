using System.Reflection;
using System.Runtime.CompilerServices;
using DataBaseStorage;
using DryIoc;
using Scada.Data.Entities;
using SelroTor.ViewModels;
using XvisualCommon.Language;
using XvisualCommon.Services;

namespace SelroTor.Tests.IDE
{
    /// <summary>
    /// The users and roles screens over a configuration folder of their own, with the services and
    /// the dock manager that the container gives them. Their view models' constructors build WPF grid
    /// columns and commands, which this runtime cannot load: a screen is made with its fields'
    /// initial values and its injected services, then runs the steps of its Init that need no WPF.
    /// </summary>
    internal sealed class UsersRolesScreens : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public UsersRolesScreens()
        {
            Container = IdeHost.Start();
            Data.ReloadDB(Dir);
            Users = new UserService(Data);
            Roles = new RoleService(Data);
            // The tabs that a save unmarks: the dock manager's constructor builds tool panes, which are WPF.
            Docks = (DockManager)RuntimeHelpers.GetUninitializedObject(typeof(DockManager));
            Docks.Documents = new();
        }

        public string Dir { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SelroTorUsers" + Guid.NewGuid().ToString("N"))).FullName;
        public Container Container { get; }
        public StaticDataContext Data { get; } = new();
        public UserService Users { get; }
        public RoleService Roles { get; }
        public DockManager Docks { get; }
        public ILanguageDictionary Texts => Container.Resolve<ILanguageManager>()["SelroTor"];

        public void Seed(IEnumerable<Role> roles, IEnumerable<User> users)
        {
            foreach (var role in roles) Data.Role.AddItem(role);
            foreach (var user in users) Data.User.AddItem(user);
            Data.Save(Data.Role);
            Data.Save(Data.User);
        }

        /// <summary>The tables as a fresh load of the folder gives them.</summary>
        public StaticDataContext Reload()
        {
            var data = new StaticDataContext();
            data.ReloadDB(Dir);
            return data;
        }

        /// <summary>A screen with its fields' initial values, given its services, after the named loading steps.</summary>
        public static T Open<T>(Action<T> inject, params string[] loadSteps) where T : ViewModelBase
        {
            var vm = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            foreach (var field in typeof(T).GetFields(Members))
            {
                Type type;
                try { type = field.FieldType; }
                catch (TypeLoadException) { continue; } // the WPF grid columns
                if (field.GetValue(vm) == null && type != typeof(string) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(vm, Activator.CreateInstance(type));
            }
            Set(vm, "IsRecover", true);
            inject(vm);
            foreach (string step in loadSteps)
                Call(vm, step);
            return vm;
        }

        public static object Call(object vm, string method, params object[] args) =>
            vm.GetType().GetMethod(method, Members).Invoke(vm, args);

        public static void Set(object vm, string member, object value)
        {
            if (vm.GetType().GetField(member, Members) is FieldInfo field) field.SetValue(vm, value);
            else vm.GetType().GetProperty(member, Members).SetValue(vm, value);
        }

        public static T Get<T>(object vm, string member) =>
            (T)(vm.GetType().GetField(member, Members)?.GetValue(vm) ?? vm.GetType().GetProperty(member, Members).GetValue(vm));

        public void Dispose() => Directory.Delete(Dir, true);
    }
}
