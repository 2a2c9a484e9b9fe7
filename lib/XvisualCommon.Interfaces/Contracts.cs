using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Scada.Admin.Interfaces;
using Scada.Admin.Project;

namespace XvisualCommon.Interfaces
{
    /// <summary>
    /// A document tab: a WinForms child form (View) or a WPF view (ControlWPF).
    /// </summary>
    public interface IXvisualView : INotifyPropertyChanged
    {
        string ContentId { get; }
        bool IsActive { get; set; }
        bool IsModified { get; }
        /// <summary>What the tab shows.</summary>
        object Control { get; }
        IChildForm View { get; }
        UserControl ControlWPF { get; }
        object ControlViewModel { get; }
        void Save();
        void SetIsModified_WPF(bool isModified);
    }

    /// <summary>
    /// The document tabs and tool panes of the main window.
    /// </summary>
    public interface IDockManager
    {
        ObservableCollection<IXvisualView> Documents { get; }

        IEnumerable<IChildForm> ChildForms { get; }

        /// <summary>Activates the tab with the key, or adds a tab with the form that getContent makes.</summary>
        void SwitchOrActiveWinform<T>(string key, Func<T> getContent, string title = null) where T : IChildForm;

        void ActivateView(string contentId);

        bool HasView(string id);

        void AddTool<T>(string title) where T : UIElement;

        /// <summary>Closes every tab, asking to save; cancel is set when the user keeps one open.</summary>
        void CloseAllViews(out bool cancel);

        void CloseStartPage();

        void SaveAll();
    }

    /// <summary>
    /// The open project.
    /// </summary>
    public interface IProjectCore : INotifyPropertyChanged
    {
        ScadaProject CurrentProject { get; }
        bool HasOpenedProject { get; }
        void OpenProject(string fileName);
        void CloseProject(out bool cancel);
    }

    /// <summary>
    /// Makes the editor form of a project node.
    /// </summary>
    public interface IEditorFactory
    {
        IChildForm CreateEditor(object node);
    }
}
