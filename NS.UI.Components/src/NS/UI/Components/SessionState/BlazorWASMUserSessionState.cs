/*
 * Keeps a user's session choices in browser cookies through a CookieHandler that this object
 * creates for itself, so the cookie script module is imported on the first call and reused after
 * that. The active tenant code, data store name and secondary data store name each map to one
 * fixed cookie name. Each setter has an overload that takes an object and reads its Code or Name.
 * Arbitrary user cookies go through the same handler.
 */
#nullable disable
using B3.Common.Identity;
using B3.Common.SessionState;
using B3.Common.Tenancy;
using Microsoft.JSInterop;
using NS.UI.Components.JSModules;


namespace NS.UI.Components.SessionState;
public class BlazorWASMUserSessionState : IUserSessionState
{
    private readonly CookieHandler _cookieHandler;

    public BlazorWASMUserSessionState(IJSRuntime jsRuntime)
    {
        _cookieHandler = new CookieHandler(jsRuntime);
    }
    /// <summary>
    /// Each getter reads one cookie by name; the result is whatever the script's getCookie returns
    /// for that name.
    /// </summary>
    public async Task<string> GetActiveTenantCode()
    {
        return await _cookieHandler.GetCookieValue("SelectedTenantCode");
    }

    public async Task<string> GetActiveDataStoreName()
    {
        return await _cookieHandler.GetCookieValue("SelectedDataStoreName");
    }

    public async Task<string> GetActiveSecondaryDataStoreName()
    {
        return await _cookieHandler.GetCookieValue("SelectedSecondaryDataStoreName");
    }
    public async Task<string> GetUserCookie(string cookieName)
    {
        return await _cookieHandler.GetCookieValue(cookieName);
    }


    /// <summary>
    /// Tenant and data store setters mark the cookie as essential and, like every setter here, keep
    /// the handler's 360-day default expiry.
    /// </summary>
    public async Task SetActiveTenant(Tenant tenant)
    {
        await _cookieHandler.SetCookieValue("SelectedTenantCode", tenant.Code, true);
    }

    public async Task SetActiveTenant(string tenantCode)
    {
        await _cookieHandler.SetCookieValue("SelectedTenantCode", tenantCode, true);
    }

    public async Task SetActiveDataStore(DataStoreConfiguration dataStoreConfiguration)
    {
        await _cookieHandler.SetCookieValue("SelectedDataStoreName", dataStoreConfiguration.Name, true);
    }

    public async Task SetActiveDataStore(string dataStoreName)
    {
        await _cookieHandler.SetCookieValue("SelectedDataStoreName", dataStoreName, true);
    }

    public async Task SetActiveSecondaryDataStore(DataStoreConfiguration secondaryDataStore)
    {
        await _cookieHandler.SetCookieValue("SelectedSecondaryDataStoreName", secondaryDataStore.Name, true);
    }

    public async Task SetActiveSecondaryDataStore(string secondaryDataStoreName)
    {
        await _cookieHandler.SetCookieValue("SelectedSecondaryDataStoreName", secondaryDataStoreName, true);
    }

    /// <summary>
    /// Removes the secondary store selection by deleting two cookies, one after the other.
    /// </summary>
    public async Task DeactivateSecondaryDataStore()
    {
        await DeleteUserCookie("SelectedSecondaryCatalogName");
        await DeleteUserCookie("SelectedSecondaryDataStoreName");
    }
    /// <summary>
    /// User cookies are passed as non-essential, unlike the tenant and data store cookies.
    /// </summary>
    public async Task SetUserCookie(string cookieName, string cookieValue)
    {
        await _cookieHandler.SetCookieValue(cookieName, cookieValue, false);
    }
    public async Task DeleteUserCookie(string cookieName)
    {
        await _cookieHandler.DeleteCookie(cookieName);
    }
    public Task<string> GetUserPropertyValue(string keyName)
    {
        throw new NotImplementedException();
    }

    public Task<UserInfo> GetActiveUserInfo()
    {
        throw new NotImplementedException();
    }

    public Task SetUserPropertyValue(string keyName, string value)
    {
        throw new NotImplementedException();
    }

    public Task DeleteUserProperty(string keyName)
    {
        throw new NotImplementedException();
    }

    public Task SetActiveUserInfo(UserInfo userInfo)
    {
        throw new NotImplementedException();
    }
}
