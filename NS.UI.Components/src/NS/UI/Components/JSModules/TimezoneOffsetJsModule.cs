/*
 * Reads the browser's timezone offset from a script module; GetTimezoneOffset uses _module
 * directly, so LoadJsModule must have completed before it is called.
 */
using Microsoft.JSInterop;

namespace NS.UI.Components.JSModules;

internal class TimezoneOffsetJsModule : JsModule
{
    public override string ModulePath
    {
        get
        {
            return "./_content/NS.UI.Components/timezoneOffset.js";
        }
    }

    public TimezoneOffsetJsModule(IJSRuntime jsRuntime) : base(jsRuntime)
    {
    }

    public async ValueTask<int> GetTimezoneOffset()
    {
        return await _module.InvokeAsync<int>("GetTimezoneOffset");
    }
}
