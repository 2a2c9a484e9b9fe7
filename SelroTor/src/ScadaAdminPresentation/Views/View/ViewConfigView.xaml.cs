namespace ScadaAdminPresentation.Views.View;

/// <summary>
/// ViewConfigView.xaml 的交互逻辑
/// </summary>
public partial class ViewConfigView : UserControl
{
    /// <summary>
    /// 初始化<see cref="ViewConfigView"/>类型的实例
    /// </summary>
    public ViewConfigView() => InitializeComponent();
}
