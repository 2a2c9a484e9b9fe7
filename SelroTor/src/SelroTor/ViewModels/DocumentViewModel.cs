/*
 * Wraps a child form or WPF control as a dockable document pane with a title and content id. For
 * an IDocumentForm, the pane title follows the form's Title through a weak property-changed
 * binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Scada.Admin.Interfaces;

namespace SelroTor.ViewModels;

public partial class DocumentViewModel : PaneViewModel
{
    /// <summary>
    /// Reached only through CreateForFrm.
    /// </summary>
    private DocumentViewModel(IChildForm control) : base(control)
    {
        // 绑定 IDocumentForm 的 Title 属性
        if (control is XvisualCommon.Interfaces.IDocumentForm documentForm)
        {
            WeakEventHelper.BindPropertyChanged(documentForm,
                x => x.Title,
                () => Title = documentForm.Title);
        }
    }

    public static DocumentViewModel CreateForFrm(IChildForm control, string name, string id)
    {
        return new DocumentViewModel(control)
        {
            Title = name,
            ContentId = id
        };
    }

    public DocumentViewModel(object control, string name, string id) : base(control)
    {
        Title = name;
        ContentId = id;
    }

    [ObservableProperty]
    private bool _isVisible;

    [RelayCommand]
    public void Close()
    {

        CloseAction?.Invoke(View, null);
    }
}
