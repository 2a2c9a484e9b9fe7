/*
 * Attaches a client socket and its session to a view's updates, or detaches the socket.
 */
using System.Net.WebSockets;

namespace LiveData.Engine;

public interface ISubscriptionManager:IDisposable
{
    Task OnClientSubscribedAsync(string viewId, WebSocket socket,string sessionId);
    Task OnClientUnsubscribedAsync(WebSocket socket);
}
