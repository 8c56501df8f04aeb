/*
 * Fetches checklists from the Checklist routes of the HTTP API, either by related record, by start
 * date, or by user and date range. Dates go into the paths as yyyy-MM-dd exactly as given, with no
 * UTC conversion. Get and GetForContact parse with Newtonsoft, then shift one date field per item
 * to local time. GetExportForContact calls the same summary route as GetForContact, but parses
 * with System.Text.Json and leaves the dates as received.
 */
using System.Net.Http;
using System.Threading.Tasks;
using B3.Common.Logging;
using Newtonsoft.Json;
using NS.Core.Model;
using B3.Common.ErrorHandling;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace NS.UI.DataAccess.Queries;

public class ChecklistQueries: IChecklistQueries
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    public ChecklistQueries(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
        _jsonSerializerOptions = new()
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Converters = { new DateTimeRelaxedConverter() }
        };
    }

    public async Task<Checklist[]> GetChecklistsForRecordID(string tenantCode, System.Guid relatedRecordID)
        => JsonConvert.DeserializeObject<Checklist[]>(
            await _httpClient.GetStringAsync($"Checklist/{tenantCode}/GetByRelatedRecordID/{relatedRecordID}"));

    public async Task<Checklist[]> GetChecklistsForStartDate(string tenantCode, System.DateTime startDate)
    {
        // Only the calendar date is sent, so the time and Kind of startDate are dropped.
        var startDateString = startDate.ToString("yyyy-MM-dd");
        
        return JsonConvert.DeserializeObject<Checklist[]>(
            await _httpClient.GetStringAsync("Checklist/" + tenantCode + "/GetByStartDate/" + startDateString));
    }


    public async Task<IEnumerable<Checklist>> Get(string tenantCode, string userID, DateTime forStartDate, DateTime forEndDate)
    {
        var httpResponse = await _httpClient.GetAsync($"Checklist/{tenantCode}/user/{userID}/from/{forStartDate:yyyy-MM-dd}/to/{forEndDate:yyyy-MM-dd}");
        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
        var content = await httpResponse.Content.ReadAsStringAsync();
        var result = JsonConvert.DeserializeObject<IEnumerable<Checklist>>(content);

        // Newtonsoft gives Utc Kind to strings ending in Z and Unspecified Kind to strings with no
        // offset, and ToLocalTime converts both from UTC. A value parsed as 08:00 UTC therefore
        // becomes 10:00 in a UTC+2 zone.
        foreach(var item in result)
        {
            item.ForStartDate = item.ForStartDate.ToLocalTime();
        }

        return result;
    } // Get


    public async Task<IEnumerable<ContactChecklist>> GetForContact(string tenantCode, string userID, DateTime forStartDate, DateTime forEndDate)
    {
        var httpResponse = await _httpClient.GetAsync($"Checklist/{tenantCode}/user/{userID}/from/{forStartDate:yyyy-MM-dd}/to/{forEndDate:yyyy-MM-dd}/summary");
        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
        
        var content = await httpResponse.Content.ReadAsStringAsync();

        var result = JsonConvert.DeserializeObject<IEnumerable<ContactChecklist>>(content);

        // Applies the same conversion as Get, here to StartOfPeriod.
        foreach (var item in result)
        {
            item.StartOfPeriod = item.StartOfPeriod.ToLocalTime();
        }

        return result;
    } // GetForContact

    public async Task<IEnumerable<ContactChecklist>> GetExportForContact(string tenantCode, string userID, DateTime forStartDate, DateTime forEndDate)
    {
        var httpResponse = await _httpClient.GetAsync($"Checklist/{tenantCode}/user/{userID}/from/{forStartDate:yyyy-MM-dd}/to/{forEndDate:yyyy-MM-dd}/summary");
        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
        // There is no ToLocalTime pass here, so StartOfPeriod keeps the Kind the System.Text.Json
        // parser gives it. That can differ from what GetForContact returns for the same data.
        var data = await httpResponse.Content.ReadFromJsonAsync<IEnumerable<ContactChecklist>>();
        return data;
    } // GetExportForContact
}
