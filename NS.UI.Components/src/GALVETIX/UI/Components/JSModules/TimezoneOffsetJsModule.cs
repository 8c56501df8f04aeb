/*
 * Reads an integer time zone offset from the browser script. LoadJsModule must be awaited before
 * GetTimezoneOffset, which uses _module directly.
 */
using Microsoft.JSInterop;

namespace GALVETIX.UI.Components.JSModules;

internal class TimezoneOffsetJsModule : JsModule
{
    public override string ModulePath => "./_content/NS.UI.Components/timezoneOffset.js";
    public TimezoneOffsetJsModule(IJSRuntime jsRuntime) : base(jsRuntime)
    {
    }

    public async ValueTask<int> GetTimezoneOffset()
    {
        var offset = await _module.InvokeAsync<int>("GetTimezoneOffset");
        return offset;
    }
}
