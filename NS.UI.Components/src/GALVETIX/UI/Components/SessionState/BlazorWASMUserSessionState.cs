/*
 * Keeps the user's active tenant, data store and secondary data store in browser cookies through a
 * CookieHandler that this class creates itself and that imports its script on first use. Getters
 * read fixed cookie names and return whatever the script yields, which may be null. Setters that
 * take objects store the tenant's Code or the configuration's Name. User properties and user info
 * are not supported and throw.
 */
using B3.Common.Identity;
using B3.Common.SessionState;
using B3.Common.Tenancy;
using Microsoft.JSInterop;
using GALVETIX.UI.Components.JSModules;

namespace GALVETIX.UI.Components.SessionState;

public class BlazorWASMUserSessionState : IUserSessionState
{
    private readonly CookieHandler _cookieHandler;
    
    public BlazorWASMUserSessionState(IJSRuntime jsRuntime)
    {
        _cookieHandler = new CookieHandler(jsRuntime);
    }
    
    public async Task<string?> GetActiveTenantCode()
    {
        return await _cookieHandler.GetCookieValue("SelectedTenantCode");
    }

    public async Task<string?> GetActiveDataStoreName()
    {
        return await _cookieHandler.GetCookieValue("SelectedDataStoreName");
    }

    public async Task<string?> GetActiveSecondaryDataStoreName()
    {
        return await _cookieHandler.GetCookieValue("SelectedSecondaryDataStoreName");
    }

    /// <summary>
    /// Reads any cookie by name, including the three fixed ones above.
    /// </summary>
    public async Task<string?> GetUserCookie(string cookieName)
    {
        return await _cookieHandler.GetCookieValue(cookieName);
    }

    public async Task SetActiveTenant(Tenant tenant)
    {
        await _cookieHandler.SetCookieValue("SelectedTenantCode", tenant.Code, isEssential: true);
    }

    public async Task SetActiveTenant(string tenantCode)
    {
        await _cookieHandler.SetCookieValue("SelectedTenantCode", tenantCode, isEssential: true);
    }

    public async Task SetActiveDataStore(DataStoreConfiguration dataStoreConfiguration)
    {
        await _cookieHandler.SetCookieValue("SelectedDataStoreName", dataStoreConfiguration.Name, isEssential: true);
    }

    public async Task SetActiveDataStore(string dataStoreName)
    {
        await _cookieHandler.SetCookieValue("SelectedDataStoreName", dataStoreName, isEssential: true);
    }

    public async Task SetActiveSecondaryDataStore(DataStoreConfiguration secondaryDataStore)
    {
        await _cookieHandler.SetCookieValue("SelectedSecondaryDataStoreName", secondaryDataStore.Name, isEssential: true);
    }

    public async Task SetActiveSecondaryDataStore(string secondaryDataStoreName)
    {
        await _cookieHandler.SetCookieValue("SelectedSecondaryDataStoreName", secondaryDataStoreName, isEssential: true);
    }

    /// <summary>
    /// Deletes the two cookies one after the other; if the first deletion throws, the second is
    /// never attempted.
    /// </summary>
    public async Task DeactivateSecondaryDataStore()
    {
        await this.DeleteUserCookie("SelectedSecondaryCatalogName");
        await this.DeleteUserCookie("SelectedSecondaryDataStoreName");
    }

    public async Task SetUserCookie(string cookieName, string cookieValue)
    {
        // Passes isEssential false, unlike the tenant and data store setters, and keeps the
        // handler's default expiry of 360 days.
        await _cookieHandler.SetCookieValue(cookieName, cookieValue, isEssential: false);
    }

    public async Task DeleteUserCookie(string cookieName)
    {
        await _cookieHandler.DeleteCookie(cookieName);
    }

    /// <summary>
    /// This and the four members below always throw NotSupportedException, so callers cannot use
    /// user properties or user info with this session state.
    /// </summary>
    public Task<string?> GetUserPropertyValue(string keyName)
    {
        throw new NotSupportedException();
    }

    public Task<UserInfo> GetActiveUserInfo()
    {
        throw new NotSupportedException();
    }

    public Task SetUserPropertyValue(string keyName, string value)
    {
        throw new NotSupportedException();
    }

    public Task DeleteUserProperty(string keyName)
    {
        throw new NotSupportedException();
    }

    public Task SetActiveUserInfo(UserInfo userInfo)
    {
        throw new NotSupportedException();
    }
}
