/*
 * Reads note streams from the tenant-scoped note-stream routes of the HTTP API. GetByID refuses
 * the empty Guid before any request is made. It then parses the body into the domain NoteStream
 * with Newtonsoft and copies the Value of each entry in its Notes into a NoteStreamViewModel.
 * Exists and HasNotes parse a plain boolean body.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using B3.Common.Logging;
using Newtonsoft.Json;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.APIQueries
{
    public class NoteStreamAPIQueries : INoteStreamAPIQueries
    {
        private readonly HttpClient _httpClient;
        private readonly IEventLogger _eventLogger;

        public NoteStreamAPIQueries(HttpClient httpClient,
            IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        public async virtual Task<NoteStreamViewModel> GetByID(string tenantCode,
            System.Guid noteStreamID)
        {
            // The default Guid is all zeros, and refusing it here means no request goes out for
            // it.
            if (noteStreamID == default)
            {
                throw new ArgumentException("NoteStreamID must be something real.");
            }

            var result = JsonConvert.DeserializeObject<Core.Domain.NoteStream.Model.NoteStream>(
                await _httpClient.GetStringAsync($"{tenantCode}/note-stream/{noteStreamID}"));

            if (result != null)
            {
                return new NoteStreamViewModel()
                {
                    _id = noteStreamID,
                    Notes = result.Notes.Select(q => q.Value).ToList()
                };
            }

            // Reached when the body deserializes to null, for example when it is the JSON literal
            // null.
            return null;
        }
        
        public async virtual Task<bool> Exists(string tenantCode,
            System.Guid noteStreamID)
        {
            // bool.Parse accepts true or false in any letter case, with surrounding whitespace,
            // and throws FormatException for any other body. Unlike GetByID, this method makes no
            // empty-Guid check.
            return bool.Parse(await _httpClient.GetStringAsync(
                $"{tenantCode}/note-stream/{noteStreamID}/exists"));
        }

        public async Task<bool> HasNotes(string tenantCode,
            System.Guid noteStreamID)
        {
            return bool.Parse(await _httpClient.GetStringAsync(
                $"{tenantCode}/note-stream/{noteStreamID}/hasnotes"));
        }
    }
}
