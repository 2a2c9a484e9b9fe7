using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ScadaAdminPresentation.ViewModels.Interfaces;
using SelroTor.ViewModels;

namespace ScadaAdminPresentation.ViewModels.Common;

/// <summary>
/// Renames a file in its folder, keeping its extension. The new name must be a valid file name
/// that no other file in the folder has.
/// </summary>
public partial class FileRenameDialogViewModel : ViewModelBase, ICloseEventVM, ITitleVM
{
    private readonly FileInfo _file;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(RenameCommand))]
    private string _fileName;

    public FileRenameDialogViewModel(FileInfo file)
    {
        LoadResourceDictionary("ScadaAdminPresentation.ManagerTree.Assets");
        _file = file;
        _fileName = Path.GetFileNameWithoutExtension(file.Name);
    }

    public string Title => _file.Name;

    public string Extension => _file.Extension;

    /// <summary>
    /// Runs just before the file is moved.
    /// </summary>
    public Action BeforeRename { get; set; }

    public event EventHandler CloseEvent;

    private string TargetPath => Path.Combine(_file.DirectoryName, FileName?.Trim() + _file.Extension);

    private bool CanRename() =>
        !string.IsNullOrWhiteSpace(FileName) &&
        FileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
        !File.Exists(TargetPath);

    [RelayCommand(CanExecute = nameof(CanRename))]
    private void Rename()
    {
        BeforeRename?.Invoke();
        _file.MoveTo(TargetPath);
        CloseEvent?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void Cancel() => CloseEvent?.Invoke(this, EventArgs.Empty);
}
