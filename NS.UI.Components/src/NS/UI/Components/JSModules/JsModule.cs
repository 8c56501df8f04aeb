/*
 * Base for script module wrappers: a subclass names its script path, LoadJsModule imports it into
 * the shared _module field, and DisposeAsync releases it if it was loaded.
 */
using Microsoft.JSInterop;

namespace NS.UI.Components.JSModules;
public abstract class JsModule : IAsyncDisposable
{
    protected IJSObjectReference _module;
    public abstract string ModulePath { get; }
    protected JsModule(IJSRuntime jsRuntime) { _jsRuntime = jsRuntime; }
    private readonly IJSRuntime _jsRuntime;
    public async Task LoadJsModule()
    {
        _module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
    }

    public async ValueTask DisposeAsync()
    {
        if (_module != null)
        {
            await _module.DisposeAsync();
        }
    }
}
