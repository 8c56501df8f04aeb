/*
 * Base for wrappers of one browser script module. A subclass supplies ModulePath, LoadJsModule
 * imports that path into the shared _module, and DisposeAsync releases _module only if it was
 * loaded.
 */
using Microsoft.JSInterop;

namespace GALVETIX.UI.Components.JSModules
{
    public abstract class JsModule : IAsyncDisposable
    {
        protected IJSObjectReference? _module;
        private readonly IJSRuntime _jsRuntime;

        public abstract string ModulePath { get; }

        protected JsModule(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public async Task LoadJsModule()
        {
            _module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
        }

        public async ValueTask DisposeAsync()
        {
            if(_module != null)
            {
                await _module.DisposeAsync();
            }
        }
    }
}
