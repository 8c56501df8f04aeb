/*
 * Calls the NoteStream API's group endpoints to upsert and delete groups and to link or unlink
 * child things and child groups. Every public method builds a route that starts with the tenant
 * code, relative to the HttpClient's base address, and sends either a JSON POST or a DELETE. On a
 * non-success status it hands the response to HandleResponseError, which logs the body, and then
 * awaits EnsureSuccessStatusCodeOrThrowServiceException. The using declarations dispose the
 * request content and the response when each method ends.
 */
using System.Text;
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using NS.API.Core.Model;

namespace NS.UI.DataAccess.Commands;

public sealed class GroupCommands : IGroupCommands
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;

    public GroupCommands(
        HttpClient httpClient,
        IEventLogger eventLogger
    )
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }

    public async Task UpsertGroup(string tenantCode, UpsertGroupRequest request)
    {
        var json = request.ToJson();
        using var content = new StringContent(json, Encoding.UTF8, "application/json");
        // For tenant code abc the request goes to abc/group/upsert under the client's base
        // address.
        using var httpResponse = await _httpClient.PostAsync($"{tenantCode}/group/upsert", content);
        if (!httpResponse.IsSuccessStatusCode)
        {
            await HandleResponseError(tenantCode, httpResponse);
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // UpsertGroup


    public async Task DeleteGroup(string tenantCode, Guid groupID)
    {
        // The groupID is formatted as a hyphenated GUID in the path, giving abc/group/{guid}, and
        // no body is sent.
        using var httpResponse = await _httpClient.DeleteAsync($"{tenantCode}/group/{groupID}");
        if (!httpResponse.IsSuccessStatusCode)
        {
            await HandleResponseError(tenantCode, httpResponse);
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // DeleteGroup


    /// <summary>
    /// Only logs: the body text is wrapped in a new Exception just to carry it into the error log
    /// and nothing is thrown here, so each caller still needs the status check that follows.
    /// </summary>
    private async Task HandleResponseError(string tenantCode, HttpResponseMessage httpResponse)
    {
        // Get the error details from the error content
        var err = await httpResponse.Content.ReadAsStringAsync();
        _eventLogger.AddToErrorLog(new Exception(err), LogMetaData.Create(tenantCode));
    }


    public async Task AddChildThing(string tenantCode, Guid groupID, LinkGroupChildEntityRequest request)
    {
        var json = request.ToJson();
        using var content = new StringContent(json, Encoding.UTF8, "application/json");
        // groupID selects the parent group in the route, and the LinkGroupChildEntityRequest
        // travels in the JSON body.
        using var httpResponse = await _httpClient.PostAsync($"{tenantCode}/group/{groupID}/child-thing", content);
        if (!httpResponse.IsSuccessStatusCode)
        {
            await HandleResponseError(tenantCode, httpResponse);
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // AddChildThing


    public async Task DeleteChildThing(string tenantCode, Guid groupID, Guid thingID)
    {
        // Both IDs go in the route and no body is sent, giving
        // tenant/group/{groupID}/child-thing/{thingID}.
        using var httpResponse = await _httpClient.DeleteAsync($"{tenantCode}/group/{groupID}/child-thing/{thingID}");
        if (!httpResponse.IsSuccessStatusCode)
        {
            await HandleResponseError(tenantCode, httpResponse);
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // DeleteChildThing


    public async Task AddChildGroup(string tenantCode, Guid groupID, LinkGroupChildEntityRequest request)
    {
        var json = request.ToJson();
        using var content = new StringContent(json, Encoding.UTF8, "application/json");
        // Uses the same body type as AddChildThing; only the child-group segment of the route
        // differs.
        using var httpResponse = await _httpClient.PostAsync($"{tenantCode}/group/{groupID}/child-group", content);
        if (!httpResponse.IsSuccessStatusCode)
        {
            await HandleResponseError(tenantCode, httpResponse);
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // AddChildGroup


    public async Task DeleteChildGroup(string tenantCode, Guid groupID, Guid childGroupID)
    {
        using var httpResponse = await _httpClient.DeleteAsync($"{tenantCode}/group/{groupID}/child-group/{childGroupID}");
        if (!httpResponse.IsSuccessStatusCode)
        {
            await HandleResponseError(tenantCode, httpResponse);
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // DeleteChildGroup
}
