using Scada.CustomDataExt.Models;

namespace SelroTor.ViewModels.Messages.DocumentMessage.Views
{
    /// <summary>
    /// Sent when a view's settings (its name or visibility) have been changed in the view manager.
    /// </summary>
    public class ViewSettingChangedMessage(ViewMeta meta)
    {
        public ViewMeta Meta { get; } = meta;
    }

    /// <summary>
    /// Sent when a view's scheme has been saved to its file.
    /// </summary>
    public class ViewContentChangedMessage(ViewMeta meta)
    {
        public ViewMeta Meta { get; } = meta;
    }
}

namespace SelroTor.ViewModels.Messages.ConfigDataMessages
{
    /// <summary>
    /// Sent when a table of the configuration database has been updated; TableName is the table's short name, e.g. "Cnl" or "Role".
    /// </summary>
    public class ConfigDatabaseUpdateMessage(string tableName)
    {
        public string TableName { get; } = tableName;
    }
}
