// Example host doing the Webstation's part for the live data engine: the stand-in services, the engine and its controller, on 127.0.0.1.
using System.Net;
using LiveData.Engine;
using LiveData.Engine.Extensions;
using LiveData.Engine.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Scada.Client;
using Scada.Log;
using Scada.Web.Records;
using Scada.Web.Services;
using ScadaWeb.Abstractions;

namespace LiveDataHost;

public static class Program
{
    /// <summary>
    /// Run blocks until the host shuts down.
    /// </summary>
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds the host from appsettings.json in the content root and the command line.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var config = builder.Configuration;
        var scada = config.GetSection("Scada");
        // Listens only on the loopback address, on the top-level "Port" setting; a missing Port
        // reads as 0.
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, config.GetValue<int>("Port")));

        var services = builder.Services;
        services.AddSingleton<ILog, ConsoleLog>();
        services.AddMemoryCache();
        // Each of these singletons is built once here from the "Scada" section as it stands at
        // startup, so editing that section takes effect only after a restart.
        services.AddSingleton(new ChannelInfoCache(scada.GetSection("Channels").Get<List<ChannelInfo>>()));
        services.AddSingleton<IViewService>(new ViewService(scada.GetSection("Views").Get<Dictionary<string, int[]>>()));
        // A relative DataFile is resolved against the content root, and an absolute one is kept as
        // it is, because Path.Combine drops the first part then.
        var dataFile = Path.Combine(builder.Environment.ContentRootPath, scada["DataFile"]);
        services.AddSingleton<IClientAccessor>(new ClientAccessor(new ScadaClient(dataFile)));
        services.AddSingleton<IJwtTokenService>(new SignInTokenService(scada.GetSection("Tokens").Get<Dictionary<string, SignIn>>()));
        services.AddSingleton<IAccessRightsControl, AccessRightsControl>();
        // A missing "LiveData" section gives default settings instead of null.
        services.AddLiveDataEngine(() => config.GetSection("LiveData").Get<LiveDataSettings>() ?? new LiveDataSettings());
        // The controllers live in the engine's assembly, so it is added as an application part for
        // MapControllers to find them.
        services.AddControllers().AddApplicationPart(typeof(LiveDataController).Assembly);

        var app = builder.Build();
        app.UseLiveDataEngine();
        app.MapControllers();
        return app;
    }
}
