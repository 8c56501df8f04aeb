// Stands in for Syncfusion.Blazor (not served by any registry): the service registration the app's start calls.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor;

public static class SyncfusionBlazorServiceCollectionExtensions
{
    /// <summary>Registers the stand-in's services: SfDialogService, scoped (one per user circuit/app).</summary>
    public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
    {
        services.TryAddScoped<SfDialogService>();
        return services;
    }
}
