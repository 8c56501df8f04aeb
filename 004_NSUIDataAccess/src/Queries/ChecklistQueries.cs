using System.Net.Http;
using System.Threading.Tasks;
using B3.Common.Logging;
using Newtonsoft.Json;
using NS.Core.Model;

namespace NS.UI.DataAccess.Queries;

public class ChecklistQueries: IChecklistQueries
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;

    public ChecklistQueries(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }

    /// <summary>
    /// Returns the checklists linked to one record, deserialised straight from the response body.
    /// </summary>
    public async Task<Checklist[]> GetChecklistsForRecordID(string tenantCode, System.Guid relatedRecordID)
        => JsonConvert.DeserializeObject<Checklist[]>(
            await _httpClient.GetStringAsync($"Checklist/{tenantCode}/GetByRelatedRecordID/{relatedRecordID}"));

    public async Task<Checklist[]> GetChecklistsForStartDate(string tenantCode, System.DateTime startDate)
    {
        // Sends the date only, with no time or zone; 2024-03-05 14:30 goes out as "2024-03-05".
        var startDateString = startDate.ToString("yyyy-MM-dd");
        
        return JsonConvert.DeserializeObject<Checklist[]>(
            await _httpClient.GetStringAsync("Checklist/" + tenantCode + "/GetByStartDate/" + startDateString));
    }
}
