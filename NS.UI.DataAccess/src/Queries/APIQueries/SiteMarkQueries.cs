/*
 * Reads site marks for one tenant from the SiteMarkQueries routes of the HTTP API. Both methods
 * refuse the empty Guid with ArgumentException before sending anything, then parse the string body
 * with Newtonsoft. GetByID also copies four fields of the SiteMark into a MarkViewModel.
 */
using System;
using System.Net.Http;
using B3.Common.Logging;
using Newtonsoft.Json;
using NS.Core.Domain.Mark.ReadModel;
using System.Threading.Tasks;
using NS.UI.DataAccess.Cache.ViewModels;


namespace NS.UI.DataAccess.Queries.APIQueries;

public class SiteMarkQueries: ISiteMarkAPIQueries
{
    private readonly HttpClient _httpClient;
    private readonly IEventLogger _eventLogger;
    
    
    public SiteMarkQueries(HttpClient httpClient,
        IEventLogger eventLogger)
    {
        _httpClient = httpClient;
        _eventLogger = eventLogger;
    }

    public async virtual Task<SiteMark[]> GetSiteMarksForNotableThing(string tenantCode, Guid notableThingID)
    {
        if (notableThingID == default)
        {
            throw new ArgumentException("NotableThingID must be something real.");
        }
        
        // A non-success status makes GetStringAsync throw HttpRequestException, and a JSON null
        // body returns null.
        return JsonConvert.DeserializeObject<SiteMark[]>(await _httpClient.GetStringAsync(
            $"SiteMarkQueries/{tenantCode}/GetByNotableThingID/{notableThingID}"));
    }
    
    public async virtual Task<MarkViewModel> GetByID(string tenantCode, Guid id)
    {
        if (id == default)
        {
            throw new ArgumentException("Mark ID must be something real.");
        }
        
        var siteMark = JsonConvert.DeserializeObject<SiteMark>(await _httpClient.GetStringAsync(
            $"SiteMarkQueries/{tenantCode}/{id}"));

        if (siteMark != null)
        {
            return new MarkViewModel()
            {
                Title = siteMark.Title,
                MarkFriendlyID = siteMark.MarkFriendlyID,
                FriendlyID = siteMark.FriendlyID,
                _id = siteMark._id
            };
        }

        // SiteMarkUIQueries.GetByID treats this null as a deleted mark and removes the mark from
        // its local repository.
        return null;
    }
}
