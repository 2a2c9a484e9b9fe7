/*
 * Starts the live data host on a free local port with a temporary data file and a fixed set of
 * channels, views and tokens, then connects WebSocket clients that subscribe with a view id and a
 * token and checks what the server pushes. Each Host owns one running app and its data directory.
 * Write swaps in new data for the host's periodic poll to pick up, and ReceiveAsync reads one
 * message and returns its D object. The tests cover token checks, full and diff pushes, session
 * logout, polling stopping after the last client leaves, and which channels a view bound to a
 * string sends.
 */
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using LiveData.Engine;
using LiveData.Engine.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ScadaWeb.Abstractions.LiveData;
using Xunit;

namespace SelroTor.Tests.LiveData;

/// <summary>The live data engine in its example host on 127.0.0.1, with a real WebSocket client.</summary>
[Collection("LiveData")] // the engine's scheduler is static: one host at a time
public class LiveDataTests
{
    const string View = "5d0c8a62-3f4e-4b1a-9c47-2e6f0b8d1a35";
    const string StringView = "0f2d6a11-7b3c-4e58-a9d0-6c1e5b4f7a20";
    /// <summary>
    /// Each line holds a channel number, a value and a status; channel 103 holds text rather than a
    /// number.
    /// </summary>
    const string Data = "101 1.5 1\n102 2 1\n103 on 1\n";

    sealed class Host : IAsyncDisposable
    {
        readonly string dir = Directory.CreateTempSubdirectory("livedata").FullName;
        public WebApplication App { get; private set; }
        string DataFile => Path.Combine(dir, "CurrentData.txt");

        public static async Task<Host> StartAsync(int fullPushMs = 60000)
        {
            var host = new Host();
            // The data exists before the host starts, so its first poll already finds all three
            // channels.
            host.Write(Data);
            // Port 0 takes a free port, read back later through App.Urls. Data is refreshed every
            // 100 ms, and the full snapshot repeats only after fullPushMs, which is a minute
            // unless a test shortens it. Channels 105 and 106 both start at 104, but only 105 is
            // flagged as a sub-channel in the string. The nouser token maps to a user id that is
            // not a number.
            host.App = LiveDataHost.Program.Build([
                "--Port=0", "--Logging:LogLevel:Default=None", "--Scada:DataFile=" + host.DataFile,
                "--LiveData:RefreshIntervalMs=100", "--LiveData:FullPushIntervalMs=" + fullPushMs,
                "--Scada:Channels:0:Number=101", "--Scada:Channels:1:Number=102", "--Scada:Channels:2:Number=103",
                "--Scada:Channels:3:Number=104",
                "--Scada:Channels:4:Number=105", "--Scada:Channels:4:StartNumber=104", "--Scada:Channels:4:IsSubChannelInString=true",
                "--Scada:Channels:5:Number=106", "--Scada:Channels:5:StartNumber=104",
                $"--Scada:Views:{View}:0=101", $"--Scada:Views:{View}:1=102", $"--Scada:Views:{View}:2=103",
                $"--Scada:Views:{StringView}:0=104",
                "--Scada:Tokens:good:SessionId=s1", "--Scada:Tokens:good:UserId=1",
                "--Scada:Tokens:other:SessionId=s2", "--Scada:Tokens:other:UserId=2",
                "--Scada:Tokens:nouser:SessionId=s3", "--Scada:Tokens:nouser:UserId=admin"]);
            await host.App.StartAsync();
            return host;
        }

        /// <summary>Replaces the data file at once, so that no poll reads it half written.</summary>
        public void Write(string data)
        {
            File.WriteAllText(DataFile + ".new", data);
            File.Move(DataFile + ".new", DataFile, true);
        }

        public async Task<ClientWebSocket> ConnectAsync(string token, string view = View)
        {
            var ws = new ClientWebSocket();
            await ws.ConnectAsync(new Uri(App.Urls.First().Replace("http", "ws") + "/LiveData"), default);
            // The subscription is the client's first message, carrying the view id and the token;
            // the server answers with data or with a close.
            var request = JsonSerializer.Serialize(new { id = view, token });
            await ws.SendAsync(Encoding.UTF8.GetBytes(request), WebSocketMessageType.Text, true, default);
            return ws;
        }

        public async ValueTask DisposeAsync()
        {
            // The app is disposed before its directory is deleted, so the host has stopped before
            // its data file goes away.
            await App.DisposeAsync();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>The next message's channel data, or null when the server closes the socket.</summary>
    static async Task<JsonElement?> ReceiveAsync(ClientWebSocket ws, int timeoutMs = 3000)
    {
        var buffer = new byte[8192];
        using var cts = new CancellationTokenSource(timeoutMs);
        // Throws OperationCanceledException once timeoutMs passes; a single call reads at most
        // 8192 bytes as one message.
        var result = await ws.ReceiveAsync(buffer, cts.Token);
        if (result.MessageType == WebSocketMessageType.Close)
        {
            // Answering the server's close completes the handshake, which is what makes the
            // socket's State Closed.
            await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
            return null;
        }

        // Only the bytes actually received are parsed; each data message keys its channels by
        // number under D.
        return JsonDocument.Parse(buffer.AsMemory(0, result.Count)).RootElement.GetProperty("D");
    }

    /// <summary>
    /// Property names in message order, for example "101,102,103"; data must not be null.
    /// </summary>
    static string Keys(JsonElement? data) => string.Join(",", data.Value.EnumerateObject().Select(p => p.Name));

    [Theory]
    [InlineData("good", true)]
    [InlineData("wrong", false)]
    [InlineData("nouser", false)] // an accepted token whose user id is no number
    public async Task Subscribe_GivesDataOnlyForAGoodToken(string token, bool served)
    {
        await using var host = await Host.StartAsync();
        using var ws = await host.ConnectAsync(token);

        var data = await ReceiveAsync(ws);

        // A refused subscription receives a close message, so ReceiveAsync returns null instead of
        // timing out.
        Assert.Equal(served, data != null);
        Assert.Equal(served ? WebSocketState.Open : WebSocketState.Closed, ws.State);
        Assert.Equal(served ? null : WebSocketCloseStatus.PolicyViolation, ws.CloseStatus); // refused, not torn down by an error
    }

    [Fact]
    public async Task View_GetsAFullSnapshotThenChangesThenAFullSnapshotAfterTheInterval()
    {
        await using var host = await Host.StartAsync(fullPushMs: 800);
        using var ws = await host.ConnectAsync("good");

        var full = (await ReceiveAsync(ws)).Value;
        var start = DateTime.Now;
        Assert.Equal("101,102,103", Keys(full));
        var cnl = full.GetProperty("101");
        // Each channel carries DV as display text, V as a number and S as its status.
        Assert.Equal(("1.5", 1.5, 1), (cnl.GetProperty("DV").GetString(), cnl.GetProperty("V").GetDouble(), cnl.GetProperty("S").GetInt32()));
        Assert.Equal("on", full.GetProperty("103").GetProperty("DV").GetString()); // a text shows as itself

        // Only channel 102 changes, so the next push holds just that channel.
        host.Write(Data.Replace("102 2 1", "102 3 1"));
        var diff = await ReceiveAsync(ws);
        Assert.Equal("102", Keys(diff));
        Assert.Equal(3, diff.Value.GetProperty("102").GetProperty("V").GetDouble());

        // With fullPushMs set to 800, the next message is a full snapshot again; the check uses
        // 700 because start was taken after the first message arrived.
        var again = await ReceiveAsync(ws);
        Assert.Equal("101,102,103", Keys(again));
        Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(700));
    }

    [Fact]
    public async Task Logout_ClosesThatSessionsSockets_AndTheLastLeavingClientStopsPolling()
    {
        await using var host = await Host.StartAsync();
        var updates = 0;
        // Counts updates for the shared view, to detect whether polling still runs.
        host.App.Services.GetRequiredService<IDataProvider>().OnDataUpdated += (_, e) =>
        {
            if (e.ViewId == View) Interlocked.Increment(ref updates);
        };
        using var a = await host.ConnectAsync("good");
        using var b = await host.ConnectAsync("other");
        await ReceiveAsync(a);
        await ReceiveAsync(b);

        var logoutService = host.App.Services.GetRequiredService<ISessionLogoutService>();
        Assert.Same(host.App.Services.GetRequiredService<ISubscriptionManager>(), logoutService); // the manager holding the subscriptions
        // Started but not awaited yet: it completes only after client a answers the close.
        var logout = logoutService.LogoutAsync("s1");

        Assert.Null(await ReceiveAsync(a)); // the server's close waits for this client's answer
        await logout;
        host.Write(Data.Replace("101 1.5", "101 7"));
        // Client b, whose session was not logged out, still gets the diff for 101.
        Assert.Equal("101", Keys(await ReceiveAsync(b)));

        await b.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
        // Gives the server time to handle b's close and drop the view's last subscriber. After
        // that, any update counted in the next 500 ms, five refresh intervals, would mean polling
        // goes on.
        await Task.Delay(300);
        Volatile.Write(ref updates, 0);
        await Task.Delay(500);
        Assert.Equal(0, Volatile.Read(ref updates));
    }

    [Theory]
    [InlineData("101 2.5 1\n102 2 1\n103 on 1\n", "101")] // a value changed
    [InlineData("101 1.5 1\n102 2 0\n103 on 1\n", "102")] // only a status changed
    [InlineData("101 1.5000000000001 1\n102 2 1\n103 off 1\n", "103")] // a text changed; a number moved by less than 1e-9 did not
    [InlineData(Data, null)] // nothing changed: nothing is sent
    public async Task Diff_HoldsOnlyTheChannelsWhoseValueOrStatusChanged(string data, string changed)
    {
        await using var host = await Host.StartAsync();
        using var ws = await host.ConnectAsync("good");
        await ReceiveAsync(ws);

        host.Write(data);

        if (changed == null)
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => ReceiveAsync(ws, 500));
        else
            Assert.Equal(changed, Keys(await ReceiveAsync(ws)));
    }

    [Fact]
    public async Task ClientJoiningAViewAlreadyPolled_GetsAFullSnapshot()
    {
        await using var host = await Host.StartAsync();
        using var a = await host.ConnectAsync("good");
        await ReceiveAsync(a);
        // Lets several refreshes run, so the view already holds current data when b joins.
        await Task.Delay(300);

        using var b = await host.ConnectAsync("other");

        // The joining client still gets every channel, not an empty diff.
        Assert.Equal("101,102,103", Keys(await ReceiveAsync(b)));
    }

    [Fact]
    public async Task View_SendsTheChannelsOfABoundStringButNotItsSubChannels()
    {
        await using var host = await Host.StartAsync();
        using var ws = await host.ConnectAsync("good", StringView);

        // Channel 104 is bound directly. Channel 106 starts at 104 and is sent, while 105 is
        // flagged as a sub-channel in the string and is left out. Channels 104 and 106 are sent
        // although neither has a line in the data file.
        Assert.Equal("104,106", Keys(await ReceiveAsync(ws)));
    }
}
