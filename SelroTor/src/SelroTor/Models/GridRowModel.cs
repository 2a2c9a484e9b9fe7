using System.Collections;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelroTor.Models
{
    /// <summary>
    /// A row of the users or roles grid: its edit state, its selection and its cell errors.
    /// </summary>
    public abstract partial class GridRowModel : ObservableObject, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new();

        [ObservableProperty]
        private int _iD;

        /// <summary>The user's login account, or the role's name.</summary>
        [ObservableProperty]
        private string _nameModel;

        [ObservableProperty]
        private string _descrModel;

        [ObservableProperty]
        private bool _enabledModel;

        [ObservableProperty]
        private bool _isSelect;

        /// <summary>False for the built-in rows (IDs 1 and 2), whose cells are disabled.</summary>
        [ObservableProperty]
        private bool _isDefult = true;

        /// <summary>Bound to the name box's IsReadOnly: true means the name can no longer be changed.</summary>
        [ObservableProperty]
        private bool _isNameEditable;

        [ObservableProperty]
        private bool _rowEnable = true;

        [ObservableProperty]
        private bool _isDelete;

        [ObservableProperty]
        private EditType _editedType;

        [ObservableProperty]
        private bool _hasErrors;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return _errors.Values.SelectMany(e => e).ToList();
            return _errors.TryGetValue(propertyName, out var list) ? list : Enumerable.Empty<string>();
        }

        public void SetNameModelError(string msg) => SetError(nameof(NameModel), msg);

        public void ClearErrors(string propertyName)
        {
            if (_errors.Remove(propertyName))
            {
                HasErrors = _errors.Count > 0;
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        protected void SetError(string propertyName, string msg)
        {
            _errors[propertyName] = new List<string> { msg };
            HasErrors = true;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
