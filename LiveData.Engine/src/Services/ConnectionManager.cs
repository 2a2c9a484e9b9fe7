/*
 * Tracks open WebSockets in two concurrent indexes: one by view id for broadcasting, and one by
 * session id for closing all sockets of a session. AddSocketAsync registers a socket in both. The
 * removal methods strip it from the view sets by scanning every entry, and drop any key whose set
 * becomes empty. Broadcasting sends only to sockets still in the Open state and removes a socket
 * whose send throws. ClearSocketAsync closes everything and empties both indexes.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;
using LiveData.Engine.Extensions;
using LiveData.Engine.Interfaces;
using Scada.Extension;

namespace LiveData.Engine.Services
{
    internal class ConnectionManager : IConnectionManager
    {
        /// <summary>
        /// Maps a view id to the sockets that receive its broadcasts; one socket may appear under
        /// several views.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentHashSet<WebSocket>> _subscriptions = new();
        private readonly ConcurrentDictionary<string, ConcurrentHashSet<WebSocket>> _sessions = new();

        public async Task AddSocketAsync(WebSocket socket, string sessionId, string viewId)
        {
            // Добавление WebSocket в подписки view_id
            var subscribers = _subscriptions.GetOrAdd(viewId, _ => new ConcurrentHashSet<WebSocket>());
            subscribers.Add(socket);

            // Добавление WebSocket в сессии sessionId
            var sessionSockets = _sessions.GetOrAdd(sessionId, _ => new ConcurrentHashSet<WebSocket>());
            sessionSockets.Add(socket);
        }

        /// <summary>
        /// Scans every view and session entry, because the class keeps no record of which keys a
        /// socket was added under. A close is attempted only while the state is still Open.
        /// </summary>
        public async Task RemoveSocketAsync(WebSocket socket)
        {
            // Удаление WebSocket из подписок
            foreach (var kvp in _subscriptions)
            {
                var subscriptionKey = kvp.Key;
                var subscribers = kvp.Value;
                subscribers.Remove(socket);

                // Empty sets are dropped so the dictionaries do not keep dead keys; a later
                // AddSocketAsync recreates the set through GetOrAdd.
                if (subscribers.IsEmpty)
                {
                    _subscriptions.TryRemove(subscriptionKey, out _);
                }
            }

            // Удаление WebSocket из сессий
            foreach (var kvp in _sessions)
            {
                var sessionId = kvp.Key;
                var sessionSockets = kvp.Value;
                sessionSockets.Remove(socket);

                if (sessionSockets.IsEmpty)
                {
                    _sessions.TryRemove(sessionId, out _);
                }
            }

            // Закрытие WebSocket
            if (socket.State == WebSocketState.Open)
            {
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed by server", CancellationToken.None);
            }
        }


        /// <summary>
        /// Takes the whole session entry out first, then strips each of its sockets from every view
        /// set and closes the open ones. Other session sets that might hold the same socket are
        /// left untouched.
        /// </summary>
        public async Task RemoveSocketAsync(string sessionId)
        {
            // Удаление WebSocket из сессий
            if (_sessions.TryRemove(sessionId, out var sessionSockets))
            {
                foreach (var socket in sessionSockets)
                {
                    // Удаление WebSocket из подписок
                    foreach (var kvp in _subscriptions)
                    {
                        var subscriptionKey = kvp.Key;
                        var subscribers = kvp.Value;
                        subscribers.Remove(socket);

                        if (subscribers.IsEmpty)
                        {
                            _subscriptions.TryRemove(subscriptionKey, out _);
                        }
                    }

                    // Закрытие WebSocket
                    if (socket.State == WebSocketState.Open)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Session closed by server", CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the message to each open socket subscribed to the view; an unknown view id sends
        /// nothing.
        /// </summary>
        public async Task BroadcastToViewIdAsync(string viewId, string message)
        {
            if (_subscriptions.TryGetValue(viewId, out var sockets))
            {
                foreach (var socket in sockets)
                {
                    if (socket.State == WebSocketState.Open)
                    {
                        try
                        {
                            await socket.SendMessageAsync(message);
                        }
                        catch (Exception e)
                        {
                            // A socket whose send throws is dropped from every view and session
                            // set, and is closed if still open.
                            RemoveSocketAsync(socket);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Критический метод закрытия соединение во всех клиентов
        /// </summary>
        public async Task ClearSocketAsync()
        {
            // Закрытие всех WebSocket и очистка словарей
            foreach (var subscription in _subscriptions)
            {
                foreach (var socket in subscription.Value)
                {
                    if (socket.State == WebSocketState.Open)
                    {
                        // Close errors are swallowed so that one failing socket does not stop the
                        // rest from being closed.
                        try
                        {
                            await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Session closed by server", CancellationToken.None);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }

            // Both indexes are emptied whether or not each socket could be closed.
            _sessions.Clear();
            _subscriptions.Clear();
        }
    }
}
