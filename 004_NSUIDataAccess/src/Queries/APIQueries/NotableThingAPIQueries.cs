using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NS.Core.Model;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.APIQueries;

public class NotableThingAPIQueries: INotableThingAPIQueries
{
    private readonly HttpClient _httpClient;
    
    
    public NotableThingAPIQueries(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }
    
    /// <summary>
    /// Routes take the field name and value as path segments, so values are sent unescaped.
    /// </summary>
    public virtual async Task<NoteThingViewModel[]> GetByFieldValue(string tenantCode, string fieldName, string fieldValue)
        => JsonConvert.DeserializeObject<NotableThing[]>(await _httpClient.GetStringAsync(
                $"NotableThing/{tenantCode}/{fieldName}/{fieldValue}"))
            .Select(q => new NoteThingViewModel(q)).ToArray();

    /// <summary>
    /// Wraps the fetched item in a view model.
    /// </summary>
    public virtual async Task<NoteThingViewModel> GetByID(string tenantCode, Guid id)
    {
        var things = JsonConvert.DeserializeObject<NotableThing>(await _httpClient.GetStringAsync(
            $"NotableThing/{tenantCode}/{id}"));
        
        return new NoteThingViewModel(things);
    }
}
