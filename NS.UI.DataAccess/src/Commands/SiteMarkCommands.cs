/*
 * Posts a site-mark command for one notable thing as a bodiless request to a tenant-scoped route.
 * A failed reply's body is logged before the response check throws.
 */
using B3.Common.ErrorHandling;
using B3.Common.Logging;

namespace NS.UI.DataAccess.Commands;

/// <summary>
/// Posts site mark commands to the API; a failure is logged and then thrown.
/// </summary>
public class SiteMarkCommands : ISiteMarkCommands
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;

    public SiteMarkCommands(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }

    public async Task ClearAllSiteMarksForNotableThing(string tenantCode, Guid notableThingID)
    {
        // The tenant code and thing ID travel only in the route; the null content means the POST
        // sends no body.
        var httpResponse = await _httpClient.PostAsync($"SiteMarkCommands/{tenantCode}/ClearAllSiteMarksForNotableThing/{notableThingID}", null);
        if (!httpResponse.IsSuccessStatusCode)
        {
            var err = await httpResponse.Content.ReadAsStringAsync();
            _eventLogger.AddToErrorLog(new Exception(err), LogMetaData.Create(tenantCode));
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    }
}
