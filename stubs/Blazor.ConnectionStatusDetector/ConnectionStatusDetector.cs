// Stand-in for Blazor.ConnectionStatusDetector (not served by any registry): follows the browser's
// online state, navigator.onLine and its online/offline events, through a small JS module.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Blazor.ConnectionStatusDetector;

public interface IConnectionStatusDetectorService
{
    bool IsOnline { get; }
}

public sealed class ConnectionStatusDetectorService : IConnectionStatusDetectorService
{
    private readonly IJSRuntime _jsRuntime;

    public ConnectionStatusDetectorService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>Online until the browser says otherwise.</summary>
    public bool IsOnline { get; private set; } = true;

    /// <summary>Reads the browser's state and follows its online/offline events from then on.</summary>
    public async Task StartAsync()
    {
        var module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Blazor.ConnectionStatusDetector/connectionStatus.js");
        IsOnline = await module.InvokeAsync<bool>("watch", DotNetObjectReference.Create(this));
    }

    [JSInvokable]
    public void OnStatusChanged(bool isOnline) => IsOnline = isOnline;
}

public static class ConnectionStatusDetectorServiceCollectionExtensions
{
    public static IServiceCollection AddConnectionStatusDetector(this IServiceCollection services)
    {
        services.AddSingleton<ConnectionStatusDetectorService>();
        services.AddSingleton<IConnectionStatusDetectorService>(sp => sp.GetRequiredService<ConnectionStatusDetectorService>());
        return services;
    }
}
