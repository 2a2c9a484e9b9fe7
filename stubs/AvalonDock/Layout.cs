// Replacement for Dirkster.AvalonDock (not served here): layout contents, event args and the theme types.
using System.ComponentModel;
using System.Windows.Markup;
using AvalonDock.Layout;

[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock")]
[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock.Layout")]
[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock.Controls")]
[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock.Themes")]

namespace AvalonDock.Layout
{
    /// <summary>A document or tool as the manager holds it: its view model (Content) and the ContentId its item carries.</summary>
    public abstract class LayoutContent
    {
        public object Content { get; set; }
        public string ContentId { get; set; }
        public string Title { get; set; }
    }

    public class LayoutDocument : LayoutContent { }

    public class LayoutAnchorable : LayoutContent { }
}

namespace AvalonDock
{
    public class DocumentClosingEventArgs(LayoutDocument document) : CancelEventArgs
    {
        public LayoutDocument Document { get; } = document;
    }

    public class AnchorableClosedEventArgs(LayoutAnchorable anchorable) : EventArgs
    {
        public LayoutAnchorable Anchorable { get; } = anchorable;
    }
}

namespace AvalonDock.Themes
{
    /// <summary>The manager's theme; the plain manager here has one look, so a theme only names it.</summary>
    public abstract class Theme { }

    public class Vs2013LightTheme : Theme { }
}
