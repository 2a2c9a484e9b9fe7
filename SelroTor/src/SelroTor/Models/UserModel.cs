using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelroTor.Models
{
    /// <summary>
    /// A row of the users grid; NameModel is the login account.
    /// </summary>
    public partial class UserModel : GridRowModel
    {
        [ObservableProperty]
        private string _displayNameModel;

        [ObservableProperty]
        private string _passwordModel;

        /// <summary>Bound to the display name box's IsReadOnly.</summary>
        [ObservableProperty]
        private bool _userNameEditable;

        public bool isAddNew { get; set; }

        /// <summary>The names of the roles that the user holds.</summary>
        public ObservableCollection<string> RolesStrItems { get; set; } = new();

        public void SetDisplayNameModelError(string msg) => SetError(nameof(DisplayNameModel), msg);

        public void SetNamePasswordError(string msg) => SetError(nameof(PasswordModel), msg);
    }
}
