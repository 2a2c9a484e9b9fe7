using Scada.Admin.Project;
using WebViewMessageHandler.Models;

namespace Scada.Admin.Extensions.ExtSchemeEditor
{
    /// <summary>
    /// Reads what the scheme editor needs from the project's configuration database.
    /// </summary>
    public static class AdminDataBaseHelper
    {
        /// <summary>
        /// Gets the channels of the configuration database, the channel type ID as ChannelType.
        /// </summary>
        public static IEnumerable<CnlDto> GetCnlDto(ConfigDatabase configDatabase)
        {
            return configDatabase.CnlTable.Select(cnl => new CnlDto
            {
                CnlNum = cnl.CnlNum,
                Name = cnl.Name,
                Active = cnl.Active,
                DataTypeID = cnl.DataTypeID,
                ChannelType = cnl.CnlTypeID,
                DeviceNum = cnl.DeviceNum,
                TagCode = cnl.TagCode
            });
        }
    }
}
