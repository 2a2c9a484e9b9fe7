/*
 * Two status values marking a message as success or error.
 */
namespace Scada.Admin.Extensions.ExtSchemeEditor.Models
{
    /// <summary>
    /// 信息状态
    /// </summary>
    public enum MessageState
    {
        Success,
        Error,
    }
}
