/*
 * Posts a share request for a contact to the NoteStream API, with the share type as the last
 * segment of the tenant's Share route.
 */
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using NS.Core.Model;
using System.Text;

namespace NS.UI.DataAccess.Commands;

public class ShareCommands : IShareCommands
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;

    public ShareCommands(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }

    public async Task Share(string tenantCode, Contact contact, string message, string title, string currentUserDisplayName, string shareLinkURI, ShareTypes shareType)
    {
        // The anonymous object fixes the JSON field names (currentUserDisplayName, message,
        // contact, shareLinkURI, title), while shareType goes only in the route.
        var json = new { currentUserDisplayName = currentUserDisplayName, message = message, contact, shareLinkURI = shareLinkURI, title = title }.ToJson();
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        var httpResponse = await _httpClient.PostAsync($"Share/{tenantCode}/{shareType}", content);
        // No error body is logged here before the status check.
        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // Share
}
