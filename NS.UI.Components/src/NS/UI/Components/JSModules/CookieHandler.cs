/*
 * Wraps a browser script module that reads, writes and deletes cookies. Each public method imports
 * the module through the inherited LoadJsModule the first time it is used, then calls one named
 * script function on it.
 */
using Microsoft.JSInterop;

namespace NS.UI.Components.JSModules;
public class CookieHandler : JsModule
{
    public override string ModulePath
    {
        get
        {
            return "./_content/NS.UI.Components/cookieHandler.js";
        }
    }
    public CookieHandler(IJSRuntime jsRuntime) : base(jsRuntime) { }




    /// <summary>
    /// Passes the name, the value and the expiry in days (360 unless given) on to createCookie.
    /// </summary>
    public async ValueTask SetCookieValue(string name, string value, bool isEssential = true, int expiresInDays = 360)
    {
        if (_module == null)
        {
            await LoadJsModule();
        }

        await _module.InvokeVoidAsync("createCookie", name, value, expiresInDays);
    }

    public async ValueTask<string> GetCookieValue(string name)
    {
        if (_module == null)
        {
            await LoadJsModule();
        }

        return await _module.InvokeAsync<string>("getCookie", name);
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
