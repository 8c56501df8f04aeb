/*
 * Gets the browser's coordinates through a script that is imported on demand. LoadJsModule only
 * sets up a lazy import, and the first GetCoordinates call awaits it, so LoadJsModule must be
 * called before GetCoordinates. DisposeAsync releases the module only if that import was started.
 */
using Microsoft.JSInterop;
using NS.Core.Domain.NoteStream.Model.Parts;

namespace GALVETIX.UI.Components.JSModules;

public class GeoLocationJSModule : IAsyncDisposable
{
    private Lazy<Task<IJSObjectReference>>? _moduleTask;
    private readonly IJSRuntime _jsRuntime;

    public GeoLocationJSModule(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }
    
    public void LoadJsModule()
    {
        // Calling this again replaces the Lazy, so the next GetCoordinates imports the script
        // anew.
        _moduleTask = new(() => _jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/NS.UI.Components/geolocation.js").AsTask());
    }
    
    public async ValueTask<GeoCoordinates?> GetCoordinates()
    {
        var module = await _moduleTask!.Value;
        
        return await module.InvokeAsync<GeoCoordinates?>("GetCoordinates");
    }


    public async ValueTask DisposeAsync()
    {
        if (_moduleTask?.IsValueCreated == true)
        {
            var module = await _moduleTask.Value;
            await module.DisposeAsync();
        }
    }
}
