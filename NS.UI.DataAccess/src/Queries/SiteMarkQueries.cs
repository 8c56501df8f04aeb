/*
 * Reads site marks from a remote service, either all marks for a notable thing as SiteMark records
 * or one mark by ID mapped to a MarkViewModel. Both methods throw ArgumentException for Guid.Empty
 * before any request, and both rely on GetStringAsync throwing on a non-success status.
 */
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.Mark.ReadModel;
using NS.UI.DataAccess.Cache.ViewModels;
using Newtonsoft.Json;
using B3.Common.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace NS.UI.DataAccess.Queries
{

    public interface ISiteMarkQueries
    {
        Task<SiteMark[]> GetSiteMarksForNotableThing(string tenantCode, Guid notableThingID);
        Task<MarkViewModel> GetByID(string tenantCode, Guid id);
    }

    public class SiteMarkQueries : ISiteMarkQueries
    {
        readonly HttpClient _httpClient;
        readonly IEventLogger _eventLogger;

        public SiteMarkQueries(HttpClient httpClient, IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        public virtual async Task<SiteMark[]> GetSiteMarksForNotableThing(string tenantCode, Guid notableThingID)
        {
            if (notableThingID == default) throw new ArgumentException("NotableThingID must be something real.");

            var responseContent = await _httpClient.GetStringAsync($"SiteMarkQueries/{tenantCode}/GetByNotableThingID/{notableThingID}");
            var returnResults = JsonConvert.DeserializeObject<SiteMark[]>(responseContent);

            // The deserialized array is returned as is, so a body of null gives null and [] gives
            // an empty array.
            return returnResults;
        }

        public virtual async Task<MarkViewModel> GetByID(string tenantCode, Guid id)
        {
            if (id == default) throw new ArgumentException("Mark ID must be something real.");

            var responseContent = await _httpClient.GetStringAsync($"SiteMarkQueries/{tenantCode}/{id}");
            var markData = JsonConvert.DeserializeObject<SiteMark>(responseContent);

            if (markData != null)
            {
                // Only the title, both friendly IDs and the ID are copied. Unlike
                // NoteStreamQueries.GetByID, _id comes from the response rather than from the
                // argument.
                var viewModel = new MarkViewModel()
                {
                    Title = markData.Title,
                    MarkFriendlyID = markData.MarkFriendlyID,
                    FriendlyID = markData.FriendlyID,
                    _id = markData._id
                };

                return viewModel;
            }

            return null;
        }
    }
}
