using System.Windows.Controls;

namespace ScadaAdminPresentation.Views.Common;

/// <summary>
/// The file rename dialog; its view model is a FileRenameDialogViewModel.
/// </summary>
public partial class FileRenameDialogView : UserControl
{
    public FileRenameDialogView() => InitializeComponent();
}
