namespace ScadaAdminPresentation.Views.ManagerTree.Assets;

/// <summary>
/// AssetsManagerView.xaml 的交互逻辑
/// </summary>
[RegisterAsView(typeof(AssetsManagerViewModel))]
public partial class AssetsManagerView : UserControl
{
    /// <summary>
    /// 初始化<see cref="AssetsManagerView"/>类型的实例
    /// </summary>
    public AssetsManagerView() => InitializeComponent();
}
