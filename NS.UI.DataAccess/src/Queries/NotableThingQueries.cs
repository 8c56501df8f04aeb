/*
 * Reads notable things from a remote service over GET, either all those whose named field matches
 * a value or one by ID. The JSON is deserialized with Newtonsoft and each result is wrapped in a
 * NoteThingViewModel. GetStringAsync throws HttpRequestException on a non-success status, so an
 * HTTP failure surfaces as an exception rather than as a result.
 */
using Newtonsoft.Json;
using NS.Core.Domain.Mark.ReadModel;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.Core.Model;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NS.UI.DataAccess.Queries
{
    public interface INotableThingQueries
    {
        Task<NoteThingViewModel[]> GetByFieldValue(string tenantCode, string fieldName, string fieldValue);
        Task<NoteThingViewModel> GetByID(string tenantCode, Guid id);
    }

    public class NotableThingQueries : INotableThingQueries
    {
        private readonly HttpClient _httpClient;

        public NotableThingQueries(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Tenant, field name and value go into the URL path; the value is escaped, so a reserved
        /// character in it stays part of the value.
        /// </summary>
        public virtual async Task<NoteThingViewModel[]> GetByFieldValue(string tenantCode, string fieldName, string fieldValue)
        {
            var responseContent = await _httpClient.GetStringAsync($"NotableThing/{tenantCode}/{fieldName}/{Uri.EscapeDataString(fieldValue)}");
            var notableThings = JsonConvert.DeserializeObject<Core.Model.NotableThing[]>(responseContent);

            // Each element maps one-to-one to a view model, so a body of [] gives an empty result.
            return notableThings.Select(q => new NoteThingViewModel(q)).ToArray();
        }

        public virtual async Task<NoteThingViewModel> GetByID(string tenantCode, Guid id)
        {
            // The Guid is written in its default hyphenated form with no check against Guid.Empty,
            // unlike the ID lookups in the other query classes.
            var httpResponseContent = await _httpClient.GetStringAsync($"NotableThing/{tenantCode}/{id}");
            var notableThing = JsonConvert.DeserializeObject<Core.Model.NotableThing>(httpResponseContent);

            bool hasUserDefinedEventStream = notableThing.HasUserDefinedEventStream;

            var viewModel = new Cache.ViewModels.NoteThingViewModel(notableThing);

            return viewModel;
        }
    }
}
