/*
 * Gets the browser's geographic coordinates through an imported script module. LoadJsModule only
 * sets up a lazy import, which runs when GetCoordinates first reads the Lazy value, so
 * LoadJsModule must be called before GetCoordinates. Disposal releases the module only if that
 * import was started.
 */
using Microsoft.JSInterop;
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.UI.Components.JSModules
{
    public class GeoLocationJSModule : IAsyncDisposable
    {

        private Lazy<Task<IJSObjectReference>> _moduleTask;
        private readonly IJSRuntime _jsRuntime;
        public GeoLocationJSModule(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public void LoadJsModule()
        {
            _moduleTask = new(() =>
            {
                return _jsRuntime.InvokeAsync<IJSObjectReference>(
               "import", "./_content/NS.UI.Components/geolocation.js").AsTask();
            });
        }
        public async ValueTask<GeoCoordinates> GetCoordinates()
        {
            var module = await _moduleTask.Value;
            return await module.InvokeAsync<GeoCoordinates>("GetCoordinates");
        }

        public async ValueTask DisposeAsync()
        {
            // IsValueCreated keeps disposal from starting an import that never ran.
            if (_moduleTask != null && _moduleTask.IsValueCreated)
            {
                var module = await _moduleTask.Value;
                await module.DisposeAsync();
            }
        }
    }



}
