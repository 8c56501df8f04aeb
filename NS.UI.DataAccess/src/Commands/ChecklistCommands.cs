/*
 * Posts a checklist as JSON to the tenant's Checklist route on the NoteStream API. On a
 * non-success reply the body text is logged before EnsureSuccessStatusCodeOrThrowServiceException
 * is awaited on the response.
 */
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using NS.Core.Model;
using System.Text;
using Newtonsoft.Json;

namespace NS.UI.DataAccess.Commands;

public class ChecklistCommands : IChecklistCommands
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;

    public ChecklistCommands(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }


    public async Task Upsert(string tenantCode, Checklist checklist)
    {
        // Marks the start date as local time without shifting its clock value, so Json.NET writes
        // it with the local UTC offset; the caller's object is changed as well.
        checklist.ForStartDate = DateTime.SpecifyKind(checklist.ForStartDate, DateTimeKind.Local);
        var json = JsonConvert.SerializeObject(checklist);
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        var httpResponse = await _httpClient.PostAsync($"Checklist/{tenantCode}", content);
        if (!httpResponse.IsSuccessStatusCode)
        {
            // Get the error details from the error content
            var err = await httpResponse.Content.ReadAsStringAsync();
            _eventLogger.AddToErrorLog(new Exception(err), LogMetaData.Create(tenantCode));
        }

        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
    } // Upsert
}
