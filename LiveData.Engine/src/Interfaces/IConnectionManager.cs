using System.Net.WebSockets;

namespace LiveData.Engine.Interfaces;
public interface IConnectionManager
{
    /// <summary>
    /// 添加Socket连接
    /// </summary>
    /// <param name="socket">Socket对象</param>
    /// <param name="sessionId">Session ID</param>
    /// <param name="viewId">视图ID</param>
    /// <returns></returns>
    Task AddSocketAsync(WebSocket socket, string sessionId, string viewId);

    /// <summary>
    /// 通知所有视图关闭该Socket
    /// </summary>
    /// <param name="socket">Socket对象</param>
    /// <returns></returns>
    Task RemoveSocketAsync(WebSocket socket);

    /// <summary>
    /// 以会话ID为标识，关闭当前会话的所有Socket
    /// </summary>
    /// <param name="sessionId">Session ID</param>
    /// <returns></returns>
    Task RemoveSocketAsync(string sessionId);

    /// <summary>
    /// 通知所有视图
    /// </summary>
    /// <param name="viewId">所有视图</param>
    /// <param name="message">消息对象</param>
    /// <returns></returns>
    Task BroadcastToViewIdAsync(string viewId, string message);

    /// <summary>
    /// 清空所有Socket
    /// </summary>
    /// <returns></returns>
    Task ClearSocketAsync();
}
