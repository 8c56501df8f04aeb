// Stand-in for BlazorCurrentDevice (not served by any registry): asks the browser, through a small
// JS module, whether the screen is in portrait orientation and whether the device is a mobile one.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace BlazorCurrentDevice;

public interface IBlazorCurrentDeviceService
{
    Task<bool> Portrait();
    Task<bool> Mobile();
}

public sealed class BlazorCurrentDeviceService : IBlazorCurrentDeviceService
{
    private readonly Lazy<Task<IJSObjectReference>> _module;

    public BlazorCurrentDeviceService(IJSRuntime jsRuntime)
    {
        _module = new(() => jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/BlazorCurrentDevice/currentDevice.js").AsTask());
    }

    public async Task<bool> Portrait() => await (await _module.Value).InvokeAsync<bool>("portrait");

    public async Task<bool> Mobile() => await (await _module.Value).InvokeAsync<bool>("mobile");
}

public static class BlazorCurrentDeviceServiceCollectionExtensions
{
    public static IServiceCollection AddBlazorCurrentDevice(this IServiceCollection services)
        => services.AddScoped<IBlazorCurrentDeviceService, BlazorCurrentDeviceService>();
}
