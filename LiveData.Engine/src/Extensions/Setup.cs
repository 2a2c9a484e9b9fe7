/*
 * Registers the live-data services as singletons and later turns on ASP.NET Core WebSocket
 * support. AddLiveDataEngine must run during service registration, before UseLiveDataEngine reads
 * the registered LiveDataSettings back from the built service provider.
 */
using LiveData.Engine.Interfaces;
using LiveData.Engine.Models;
using LiveData.Engine.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ScadaWeb.Abstractions.LiveData;

namespace LiveData.Engine.Extensions;
public static class Setup
{
    public static IServiceCollection AddLiveDataEngine(this IServiceCollection services, Func<LiveDataSettings> getConfig)
    {
        // getConfig runs once, and every consumer receives this same settings object.
        var settings = getConfig();

        services.AddSingleton(settings);

        services.AddSingleton<IConnectionManager, ConnectionManager>();
        services.AddSingleton<IDataProvider, DataProvider>();
        // ISessionLogoutService resolves the same SubscriptionManager as ISubscriptionManager, so a
        // logout acts on the real subscriptions and only one manager handles each update.
        services.AddSingleton<ISubscriptionManager, SubscriptionManager>();
        services.AddSingleton<ISessionLogoutService>(sp => (SubscriptionManager)sp.GetRequiredService<ISubscriptionManager>());
        return services;
    }


    public static IApplicationBuilder UseLiveDataEngine(this IApplicationBuilder builder)
    {
        FluentScheduler.JobManager.Initialize();
        var liveDataSettings = builder.ApplicationServices.GetRequiredService<LiveDataSettings>();
        // TimeoutMs, 60000 by default, becomes the keep-alive interval, so pings go out every 60
        // seconds.
        builder.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromMilliseconds(liveDataSettings.TimeoutMs) });
        return builder;
    }
}
