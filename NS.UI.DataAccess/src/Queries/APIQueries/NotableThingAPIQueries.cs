/*
 * Fetches notable things for one tenant from the HTTP API and returns them as NoteThingViewModel
 * objects. The paths are relative, so they resolve against the injected client's base address.
 * GetByFieldValue and GetByID read the body as a string, parse it into NotableThing models with
 * Newtonsoft, and wrap each model in a view model. Get and GetThingsForUserInRange first check the
 * status through EnsureSuccessStatusCodeOrThrowServiceException, then parse the body straight into
 * view models with System.Text.Json. The methods share no state beyond the client, so they can be
 * called in any order.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NS.Core.Model;
using NS.UI.DataAccess.Cache.ViewModels;
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Web;
using B3.Common.SimpleLogging;
using NS.UI.DataAccess.Cache;
using B3.Common.SimpleLogging.Console;

namespace NS.UI.DataAccess.Queries.APIQueries;

public class NotableThingAPIQueries: INotableThingAPIQueries
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    public NotableThingAPIQueries(HttpClient httpClient, IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
        _jsonSerializerOptions = new() { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
    }
    
    /// <summary>
    /// Routes take the field name and value as path segments; the value is escaped.
    /// </summary>
    public virtual async Task<NoteThingViewModel[]> GetByFieldValue(string tenantCode, string fieldName, string fieldValue)
        => JsonConvert.DeserializeObject<NotableThing[]>(await _httpClient.GetStringAsync(
                $"NotableThing/{tenantCode}/{fieldName}/{Uri.EscapeDataString(fieldValue)}"))
            .Select(q => new NoteThingViewModel(q)).ToArray();

    /// <summary>
    /// GetStringAsync throws HttpRequestException on a non-success status, so a missing item shows
    /// up as an exception rather than a null.
    /// </summary>
    public virtual async Task<NoteThingViewModel> GetByID(string tenantCode, Guid id)
    {
        var thing = JsonConvert.DeserializeObject<NotableThing>(await _httpClient.GetStringAsync(
            $"NotableThing/{tenantCode}/{id}"));
        
        return new NoteThingViewModel(thing);
    }

    /// <summary>
    /// ReadFromJsonAsync without options uses the System.Text.Json web defaults, so JSON property
    /// names match case-insensitively.
    /// </summary>
    public async Task<IEnumerable<NoteThingViewModel>> Get(string tenantCode, Guid noteThingID)
    {
        var httpResponse = await _httpClient.GetAsync($"NotableThing/logs-per-thing/{tenantCode}/{noteThingID}");
        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
        var data = await httpResponse.Content.ReadFromJsonAsync<IEnumerable<NoteThingViewModel>>();
        return data;
    } // Get


    public async Task<IEnumerable<NoteThingViewModel>> GetThingsForUserInRange(
        string tenantCode, string userid, DateTime fromLocal, DateTime toLocal
    )
    {
        // Convert to UTC to make sure we wont be confused by user time zone when calling the API.
        var fromUtc = fromLocal.ToUniversalTime();
        var toUtc = toLocal.ToUniversalTime();

        // Only the date part of each UTC value goes into the path. A local midnight in a zone
        // ahead of UTC converts to the evening before, so the path carries the previous day.
        var httpResponse = await _httpClient.GetAsync($"NotableThing/{tenantCode}/{userid}/{fromUtc:yyyy-MM-dd}/{toUtc:yyyy-MM-dd}");
        await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
        var data = await httpResponse.Content.ReadFromJsonAsync<IEnumerable<NoteThingViewModel>>();
        return data;
    } // GetThingsForUserInRange
}
