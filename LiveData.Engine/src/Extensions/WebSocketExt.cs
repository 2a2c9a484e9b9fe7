/*
 * Extension methods that send JSON over a WebSocket and run a receive loop on it. SendMessageAsync
 * turns any object into UTF-8 JSON and sends it as one text message, and it refuses sockets that
 * are not open. MaintainConnectionAsync passes each text message to a callback until the client
 * closes, a socket error occurs or cancellation is requested. It can also start
 * SendHeartbeatAsync, which shares a linked cancellation source. The finally block stops the
 * heartbeat before the server closes a socket that is still open.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LiveData.Engine.Extensions;

public static class WebSocketExt
{
    /// <summary>
    /// 发送 JSON 数据到 WebSocket 客户端
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="webSocket"></param>
    /// <param name="message"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    public static async Task SendMessageAsync<T>(this WebSocket webSocket, T message, CancellationToken cancellationToken = default)
    {
        if (webSocket == null)
        {
            throw new ArgumentNullException(nameof(webSocket));
        }

        // The state is checked before serializing, so a socket that is closed or closing fails
        // fast with InvalidOperationException. SubscriptionManager treats that exception as a dead
        // connection.
        if (webSocket.State != WebSocketState.Open)
        {
            throw new InvalidOperationException("WebSocket is not open.");
        }

        // 转发消息为 JSON 格式
        string jsonMessage = JsonSerializer.Serialize(message);
        var bytes = Encoding.UTF8.GetBytes(jsonMessage);
        var arraySegment = new ArraySegment<byte>(bytes);

        // endOfMessage is true, so the whole JSON payload goes out as a single complete text
        // message.
        await webSocket.SendAsync(arraySegment, WebSocketMessageType.Text, true, cancellationToken);
    }

    /// <summary>
    /// 保持 WebSocket 连接，处理接收消息和维护连接
    /// </summary>
    /// <param name="webSocket">WebSocket 实例</param>
    /// <param name="onMessageReceived">当收到文本消息时的回调</param>
    /// <param name="sendHeartbeat">是否发送心跳包</param>
    /// <param name="heartbeatInterval">心跳包发送间隔</param>
    /// <param name="cancellationToken">取消令牌</param>
    public static async Task MaintainConnectionAsync(
        this WebSocket webSocket,
        Func<string, Task> onMessageReceived,
        bool sendHeartbeat = false,
        TimeSpan? heartbeatInterval = null,
        CancellationToken cancellationToken = default)
    {
        if (webSocket == null)
            throw new ArgumentNullException(nameof(webSocket));

        if (onMessageReceived == null)
            throw new ArgumentNullException(nameof(onMessageReceived));

        // A null interval defaults to 30 seconds, and it only matters when sendHeartbeat is true.
        heartbeatInterval ??= TimeSpan.FromSeconds(30);

        // 发送心跳任务
        CancellationTokenSource? heartbeatCts = null;
        if (sendHeartbeat)
        {
            // The source is linked to the caller's token, so the heartbeat stops when the caller
            // cancels or when the finally block cancels it.
            heartbeatCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The heartbeat is not awaited and runs alongside the receive loop.
            _ = SendHeartbeatAsync(webSocket, heartbeatInterval.Value, heartbeatCts.Token);
        }

        try
        {
            var buffer = new byte[4096];

            while (webSocket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var receiveResult = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);

                    // Binary messages match neither branch and are ignored.
                    if (receiveResult.MessageType == WebSocketMessageType.Text)
                    {
                        // Only the first receiveResult.Count bytes of the buffer belong to this
                        // read. A message longer than 4096 bytes arrives over several reads, so
                        // the callback is called several times.
                        var message = Encoding.UTF8.GetString(buffer, 0, receiveResult.Count);
                        await onMessageReceived(message);
                    }
                    else if (receiveResult.MessageType == WebSocketMessageType.Close)
                    {
                        Console.WriteLine("WebSocket connection closed by client.");
                        break;
                    }
                }
                catch (WebSocketException ex)
                {
                    Console.WriteLine($"WebSocket error: {ex.Message}");
                    break;
                }
            }
        }
        finally
        {
            // 停止心跳任务
            if (heartbeatCts != null)
            {
                heartbeatCts.Cancel();
                heartbeatCts.Dispose();
            }

            // 关闭 WebSocket 连接
            if (webSocket.State == WebSocketState.Open)
            {
                // CancellationToken.None lets the close handshake run even when the loop ended
                // because the caller's token was cancelled.
                await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed by server", CancellationToken.None);
                Console.WriteLine("WebSocket connection closed by server.");
            }
        }
    }

    /// <summary>
    /// 定期发送心跳包以保持连接活跃
    /// </summary>
    /// <param name="webSocket">WebSocket 实例</param>
    /// <param name="interval">心跳包发送间隔</param>
    /// <param name="cancellationToken">取消令牌</param>
    private static async Task SendHeartbeatAsync(WebSocket webSocket, TimeSpan interval, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested && webSocket.State == WebSocketState.Open)
        {
            try
            {
                // The delay comes first, so the first heartbeat goes out one full interval after
                // the loop starts.
                await Task.Delay(interval, cancellationToken);

                if (webSocket.State == WebSocketState.Open)
                {
                    // 发送心跳消息
                    var heartbeatMessage = Encoding.UTF8.GetBytes("heartbeat");
                    await webSocket.SendAsync(new ArraySegment<byte>(heartbeatMessage), WebSocketMessageType.Text, true, cancellationToken);
                    Console.WriteLine("Heartbeat sent.");
                }
            }
            catch (TaskCanceledException)
            {
                // 心跳任务取消，正常退出
                break;
            }
            catch (Exception ex)
            {
                // Any other failure ends only the heartbeat loop, because the exception is caught
                // here.
                Console.WriteLine($"Heartbeat error: {ex.Message}");
                break;
            }
        }
    }
}
