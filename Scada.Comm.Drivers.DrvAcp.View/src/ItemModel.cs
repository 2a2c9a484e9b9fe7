/*
 * Defines two change-notifying row models, one for read entries with an active flag and one for
 * write entries with a command number and code. Each ObservableProperty field gets a
 * source-generated public property that raises change notifications, which is why both classes are
 * partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Scada.Comm.Drivers.DrvAcp.View
{
    /// <summary>
    /// 读命令数据实体
    /// </summary>
    public partial class ReadItem : ObservableObject
    {
        /// <summary>
        /// Bindings see changes only through the generated Active property; assigning the field
        /// directly raises no notification.
        /// </summary>
        [ObservableProperty]
        private bool _active;

        [ObservableProperty]
        private string _displayName;

        [ObservableProperty]
        private string _tagCode;

        [ObservableProperty]
        private string _varName;

        [ObservableProperty]
        private string _dataType;

        [ObservableProperty]
        private bool _isArray;
    }

    /// <summary>
    /// 写命令数据实体
    /// </summary>
    public partial class WriteItem : ObservableObject
    {
        [ObservableProperty]
        private string _displayName;

        /// <summary>
        /// The generated CmdNum setter raises notification only when the new value differs from the
        /// current one.
        /// </summary>
        [ObservableProperty]
        private int _cmdNum;

        [ObservableProperty]
        private string _cmdCode;

        [ObservableProperty]
        private string _varName;

        [ObservableProperty]
        private string _dataType;

        [ObservableProperty]
        private bool _isArray;
    }
}
