namespace ScadaAdminPresentation.Views.ManagerTree.Assets;

/// <summary>
/// ImageListView.xaml 的交互逻辑
/// </summary>
[RegisterAsView(typeof(ImageListViewModel))]
public partial class ImageListView : UserControl
{
    /// <summary>
    /// 初始化<see cref="ImageListView"/>类型的实例
    /// </summary>
    public ImageListView() => InitializeComponent();
}
