/*
 * Backs the assets pane of the manager tree. LoadNodes marks the pane as opened and fills the
 * injected image list from the current project's images directory, and ClearNodes undoes both. The
 * relay commands pass a node's remove and rename requests to that same image list, or open its
 * window as a dialog.
 */
namespace ScadaAdminPresentation.ViewModels.ManagerTree.Assets;

[RegisterAsService]
public partial class AssetsManagerViewModel : ViewModelBase
{
    [ObservableProperty]
    private ImageListViewModel _imgViewModel;

    [ObservableProperty]
    private bool _hasOpend;

    #region
    public ILanguageDictionary Lang => _languageManager["ScadaAdminPresentation.ManagerTree.Assets"];
    #endregion

    #region
    private readonly AppData _appData;
    private readonly IContainer _container;
    private readonly IMessenger _messenger;
    private readonly ILanguageManager _languageManager;
    #endregion

    public AssetsManagerViewModel(ImageListViewModel imgViewModel,
        AppData appData,IContainer container,
        IMessenger messenger,ILanguageManager languageManager)
    {
        ImgViewModel = imgViewModel;
        _appData = appData;
        _container = container;
        _messenger = messenger;
        _languageManager = languageManager;

        LoadResourceDictionary("ScadaAdminPresentation.ManagerTree.Assets");
    }

    ~AssetsManagerViewModel()
    {
        // The finalizer drops any messenger registrations held for this instance.
        _messenger.UnregisterAll(this);
    }

    public void LoadNodes()
    {
        HasOpend = true;
        // CurrentProject is read without a null check, so a project must be loaded before this is
        // called.
        ImgViewModel.LoadImages(_appData.CurrentProject.Views.ImagesDir);
    }

    public void ClearNodes()
    {
        HasOpend = false;
        ImgViewModel.ClearImages();
    }

    #region
    [RelayCommand]
    private void OpenImagesWindow(object parameter)
    {
        // The view is resolved from the container and shown with the IconNodeName entry read
        // through the base class indexer.
        _container.Resolve<ImageListView>().ShowDialog(this["IconNodeName"]);
    }

    [RelayCommand]
    private void Remove(AssetsNode node)
    {
        ImgViewModel.RemoveImages(node);
    }

    [RelayCommand]
    private void Rename(AssetsNode node)
    {
        ImgViewModel.OpenRenameDialog(node);
    }

    #endregion
}
