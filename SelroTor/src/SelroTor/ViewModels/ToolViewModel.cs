using CommunityToolkit.Mvvm.ComponentModel;

namespace SelroTor.ViewModels;

/// <summary>
/// ToolViewModel
/// </summary>
public partial class ToolViewModel : PaneViewModel
{
    #region 字段

    [ObservableProperty]
    private bool _isVisible = true;
    #endregion
    #region 初始化
    /// <summary>
    /// Initializes a new instance of the ToolViewModel class.
    /// </summary>
    public ToolViewModel(object control, string name) : base(control)
    {
        // The name becomes the pane title. The base constructor has already wrapped the control.
        Title = name;
    }
    #endregion
}
