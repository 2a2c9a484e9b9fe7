// Stand-in for the SCADA platform's Administrator contracts: child forms, extensions, the context lent to extensions, and host events.
using Scada.Admin.App.Code;
using Scada.Admin.Project;
using Scada.Log;

namespace Scada.Admin.Interfaces
{
    /// <summary>A document form that the host shows in a tab.</summary>
    public interface IChildForm
    {
        ChildFormTag ChildFormTag { get; set; }
        void Save();
    }

    /// <summary>The host's record of a child form: whether it holds changes not saved.</summary>
    public class ChildFormTag
    {
        private bool modified;

        public bool Modified
        {
            get => modified;
            set
            {
                if (modified != value)
                {
                    modified = value;
                    ModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ModifiedChanged;
    }
}

namespace Scada.Admin.Extensions
{
    /// <summary>What the host lends to its extensions.</summary>
    public interface IAdminContext
    {
        AdminConfig AppConfig { get; }
        ScadaProject CurrentProject { get; }
        ILog ErrLog { get; }
    }

    /// <summary>An extension of the Administrator, created by the host with its context.</summary>
    public abstract class ExtensionLogic
    {
        protected ExtensionLogic(IAdminContext adminContext)
        {
            AdminContext = adminContext ?? throw new ArgumentNullException(nameof(adminContext));
        }

        public IAdminContext AdminContext { get; }
        public abstract string Code { get; }
        public virtual string Name => Code;
        public virtual string Descr => "";
        /// <summary>The extensions of the files that the extension opens.</summary>
        public virtual ICollection<string> FileExtensions => Array.Empty<string>();
    }

    /// <summary>Events of the host that extensions subscribe to.</summary>
    public static class EventAggregator
    {
        public static event EventHandler MainFormLoaded;

        public static void OnMainFormLoaded(object sender)
        {
            MainFormLoaded?.Invoke(sender, EventArgs.Empty);
        }
    }
}

namespace Scada.Admin.App.Tools
{
    // Imported by the IDE; nothing in it is used.
    internal static class NamespaceMarker
    {
    }
}

namespace Scada.Admin.Messages
{
    // Imported by the IDE; nothing in it is used.
    internal static class NamespaceMarker
    {
    }
}
