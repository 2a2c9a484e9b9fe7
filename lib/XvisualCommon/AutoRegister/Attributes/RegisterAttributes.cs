namespace XvisualCommon.AutoRegister.Attributes
{
    public enum Lifetime
    {
        Transient,
        Singleton,
        Scoped
    }

    /// <summary>
    /// Registers the class as itself and as the given interfaces, one instance per container by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegisterAsServiceAttribute : Attribute
    {
        public RegisterAsServiceAttribute(Lifetime lifetime = Lifetime.Singleton, params Type[] interfaceTypes)
        {
            Lifetime = lifetime;
            InterfaceTypes = interfaceTypes ?? [];
        }

        public Lifetime Lifetime { get; }
        public Type[] InterfaceTypes { get; }
    }

    /// <summary>
    /// Registers a command under a key, with an optional shortcut in KeyGesture form (e.g. "Ctrl+S").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegisterAsCommandAttribute : Attribute
    {
        public string Key { get; set; }
        public string Shortcut { get; set; }
    }

    /// <summary>
    /// Registers a view; when resolved, its DataContext is the resolved view model type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegisterAsViewAttribute : Attribute
    {
        public RegisterAsViewAttribute(Type viewModelType = null)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; }
    }
}
