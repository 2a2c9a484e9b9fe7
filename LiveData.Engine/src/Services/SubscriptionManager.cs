/*
 * Tracks which WebSockets watch each view and pushes the data provider's updates to them. The
 * first subscriber of a view starts the provider for that view. TryCleanEmptyBag stops the
 * provider and drops the view once no socket watches it. For each socket, the last pushed data id
 * and the time of the last full push decide between sending a diff and a full snapshot.
 */
using LiveData.Engine.Extensions;
using LiveData.Engine.Interfaces;
using LiveData.Engine.Models;
using Scada;
using Scada.Log;
using ScadaWeb.Abstractions.LiveData;
using System.Collections.Concurrent;
using System.Net.WebSockets;

namespace LiveData.Engine.Services;
internal class SubscriptionManager : ISubscriptionManager, ISessionLogoutService
{
    /// <summary>
    /// Maps a view id to the set of sockets watching it. The inner dictionary is used as a
    /// concurrent set, with the same socket as both key and value.
    /// </summary>
    readonly ConcurrentDictionary<string, ConcurrentDictionary<WebSocket, WebSocket>> _subscriptions = new();
    /// <summary>
    /// Stores for each socket the time of its last full snapshot and the data id it last received.
    /// </summary>
    readonly ConcurrentDictionary<WebSocket, (DateTime LastPushTime, Guid DataId)> _socketPushCache = new();

    private readonly IConnectionManager _connectionManager;
    private readonly IDataProvider _dataProvider;
    private readonly LiveDataSettings _liveDataSettings;
    private readonly ILog logger;
    private TimeSpan _fullPushInterval;

    public SubscriptionManager(IConnectionManager connectionManager, IDataProvider dataProvider, LiveDataSettings liveDataSettings, ILog logger)
    {
        _connectionManager = connectionManager;
        _dataProvider = dataProvider;
        _liveDataSettings = liveDataSettings;
        this.logger = logger;
        _fullPushInterval = TimeSpan.FromMilliseconds(_liveDataSettings.FullPushIntervalMs);

        _dataProvider.OnDataUpdated += OnDataUpdated;
    }
    private async void OnDataUpdated(object? sender, DataUpdatedEventArgs e)
    {
        if (_subscriptions.TryGetValue(e.ViewId, out var sockets))
        {
            foreach (var item in sockets)
            {
                var socket = item.Key;
                try
                {
                    // A diff only applies if the socket already holds the previous snapshot.
                    // Example with FullPushIntervalMs 10000: after a full push at t=0s, an update
                    // at t=4s with a matching LastDataId sends the diff. At t=11s the interval has
                    // passed, so a full snapshot is sent. A negative setting turns off periodic
                    // full pushes.
                    if (_socketPushCache.TryGetValue(socket, out var socketCache) && socketCache.DataId == e.LastDataId)
                    {
                        if (_liveDataSettings.FullPushIntervalMs < 0 || !(socketCache.LastPushTime.Add(_fullPushInterval) < DateTime.Now))
                        {
                            if (e?.Diff?.Data?.Any() == true) // 发送增量数据
                            {
                                await socket.SendMessageAsync(e.Diff);
                            }

                            // LastPushTime is kept, so the interval counts from the last full
                            // snapshot; an empty diff sends nothing but still advances the id.
                            _socketPushCache[socket] = (socketCache.LastPushTime, e.CurrentId);
                            continue;
                        }
                    }

                    // This line is reached for a new socket, a broken id chain, or an expired
                    // interval.
                    await socket.SendMessageAsync(e.Data);

                    _socketPushCache[socket] = (DateTime.Now, e.CurrentId);
                }
                catch (InvalidOperationException ex)
                {
                    this.logger.WriteAction(ex.Message);

                    // A failed send drops the socket from the connection manager, without waiting,
                    // and from this view's set.
                    _ = _connectionManager.RemoveSocketAsync(socket);
                    sockets.TryRemove(socket, out _);
                }
                catch (Exception ex)
                {
                    this.logger.WriteError(ex, "SubscriptionManager.OnDataUpdated");

                    _ = _connectionManager.RemoveSocketAsync(socket);
                    sockets.TryRemove(socket, out _);
                }
            }
        }
    }

    public async Task OnClientSubscribedAsync(string viewId, WebSocket socket, string sessionId)
    {
        // TryAdd succeeds only for the first subscriber of a view, so the provider is started once
        // per view.
        if (_subscriptions.TryAdd(viewId, []))
        {
            _dataProvider.Start(viewId);
        }
        _subscriptions[viewId].TryAdd(socket, socket);
        await _connectionManager.AddSocketAsync(socket, sessionId, viewId);
    }

    public async Task OnClientUnsubscribedAsync(WebSocket socket)
    {
        await _connectionManager.RemoveSocketAsync(socket);
        foreach (var bag in _subscriptions.Values) bag.TryRemove(socket, out _);
        TryCleanEmptyBag();
    }
    void TryCleanEmptyBag()
    {
        foreach (var (viewId, bag) in _subscriptions)
        {
            if (bag.IsEmpty)
            {
                _subscriptions.TryRemove(viewId, out _);
                _dataProvider.Stop(viewId);
            }
        }

        // Sockets that are no longer in any view lose their push-cache entry, so a later
        // subscription starts with a full snapshot.
        var subscribedSockets = _subscriptions.SelectMany(x => x.Value.Select(pair => pair.Key));
        foreach (var socket in _socketPushCache.Where(pair => !subscribedSockets.Contains(pair.Key)).Select(pair => pair.Key).ToList())
        {
            _socketPushCache.TryRemove(socket, out _);
        }
    }


    /// <summary>
    /// On logout, every socket of the session is closed and removed, then views nobody watches stop polling.
    /// </summary>
    async Task ISessionLogoutService.LogoutAsync(string sessionId)
    {
        await _connectionManager.RemoveSocketAsync(sessionId);
        // After the connection manager handles the session, any socket that is no longer open is
        // removed from every view.
        foreach (var bag in _subscriptions.Values) foreach (var socket in bag.Keys) if (socket.State != WebSocketState.Open) bag.TryRemove(socket, out _);
        TryCleanEmptyBag();
    }


    public async void Dispose()
    {
        await _connectionManager.ClearSocketAsync();
        foreach (var bag in _subscriptions.Values) bag.Clear();
        TryCleanEmptyBag();
    }
}
