using CommunityToolkit.Mvvm.ComponentModel;

namespace SelroTor.Models
{
    /// <summary>
    /// A row of the roles grid.
    /// </summary>
    public partial class RoleModel : GridRowModel
    {
        /// <summary>The name of the view that the role opens first.</summary>
        [ObservableProperty]
        private string _defaultPageModel;
    }
}
