/*
 * Posts a NoteThingViewModel as JSON to the tenant's NotableThing route on the NoteStream API. On
 * a non-success reply the body text is logged against the tenant before
 * EnsureSuccessStatusCodeOrThrowServiceException is awaited on the response.
 */
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using NS.Core.Model;
using System.Text;
using System.Text.Json.Serialization;
using System.Text.Json;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Commands;

public class NotableThingAPICommands : INotableThingAPICommands
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;

    public NotableThingAPICommands(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }


    public async Task Upsert(string tenantCode, NoteThingViewModel notableThing)
    {
        // Serialized through the ToJson extension from B3.Common.OtherExtensions;
        // NotableThingUICommands calls this method only while online.
        var json = notableThing.ToJson();
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        var httpResponse = await _httpClient.PostAsync($"NotableThing/{tenantCode}", content);
        if (!httpResponse.IsSuccessStatusCode)
        {
            // Get the error details from the error content
            var err = await httpResponse.Content.ReadAsStringAsync();
            _eventLogger.AddToErrorLog(new Exception(err), LogMetaData.Create(tenantCode));
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // Upsert
}
