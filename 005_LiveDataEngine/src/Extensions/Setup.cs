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
        var settings = getConfig();

        services.AddSingleton(settings);

        services.AddSingleton<IConnectionManager, ConnectionManager>();
        services.AddSingleton<IDataProvider, DataProvider>();
        // Both interfaces are registered as separate singletons, so ISubscriptionManager and
        // ISessionLogoutService each resolve their own SubscriptionManager instance, each
        // subscribed to the data provider.
        services.AddSingleton<ISubscriptionManager, SubscriptionManager>();
        services.AddSingleton<ISessionLogoutService, SubscriptionManager>();
        return services;
    }


    public static IApplicationBuilder UseLiveDataEngine(this IApplicationBuilder builder)
    {
        // The scheduler is initialised here, before any view starts polling.
        FluentScheduler.JobManager.Initialize();
        var _liveDataSettings = builder.ApplicationServices.GetRequiredService<LiveDataSettings>();
        // Call this before mapping WebSocket endpoints, or upgrade requests will not be accepted.
        builder.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromMilliseconds(_liveDataSettings.TimeoutMs) });
        return builder;
    }
}
