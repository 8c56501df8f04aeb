/*
 * Reads, writes and deletes browser cookies by calling functions of a cookie script. Each method
 * first imports the script through the base class's LoadJsModule if _module is still null, and
 * later calls reuse that module. SetCookieValue passes the name, the value and an expiry in days,
 * which is 360 unless the caller gives another.
 */
using Microsoft.JSInterop;

namespace GALVETIX.UI.Components.JSModules;

public class CookieHandler : JsModule
{
    public override string ModulePath => "./_content/NS.UI.Components/cookieHandler.js";
    public CookieHandler(IJSRuntime jsRuntime) : base(jsRuntime)
    {
    }

    public async ValueTask SetCookieValue(string name, string value, bool isEssential = true, int expiresInDays = 360)
    {
        if (_module == null)
        {
            await LoadJsModule();
        }

        await _module.InvokeVoidAsync("createCookie", name, value, expiresInDays);
    }

    public async ValueTask<string?> GetCookieValue(string name)
    {
        if (_module == null)
        {
            await LoadJsModule();
        }

        var result = await _module.InvokeAsync<string?>("getCookie", name);
        return result;
    }

    public async ValueTask DeleteCookie(string name)
    {
        if (_module == null)
        {
            await LoadJsModule();
        }

        await _module.InvokeVoidAsync("deleteCookie", name);
    }
}
