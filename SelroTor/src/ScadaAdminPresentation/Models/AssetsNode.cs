using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ScadaAdminPresentation.Models;

/// <summary>
/// An image file of the project's assets, as a row of the image list.
/// </summary>
public partial class AssetsNode : ObservableObject
{
    [ObservableProperty]
    private FileInfo _fileInfo;

    [ObservableProperty]
    private string _title;

    [ObservableProperty]
    private bool _isChecked;

    public AssetsNode(FileInfo fileInfo)
    {
        _fileInfo = fileInfo;
        _title = fileInfo.Name;
    }
}
