/*
 * Queries note streams from a remote service by tenant code and stream ID. Exists and HasNotes
 * read a plain true/false answer, GetByID fetches the whole stream and maps it to a
 * NoteStreamViewModel, and GetNoteStreamNotes builds on GetByID to return only the notes. GetByID
 * rejects Guid.Empty before any request, while Exists and HasNotes send it as is.
 */
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.DataAccess.Cache.ViewModels;
using Newtonsoft.Json;
using B3.Common.Logging;
using NS.Core.Model;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using B3.Common.ErrorHandling.Exceptions;

namespace NS.UI.DataAccess.Queries
{
    public interface INoteStreamQueries
    {
        Task<bool> Exists(string tenantCode, Guid noteStreamID);
        Task<bool> HasNotes(string tenantCode, Guid noteStreamID);
        Task<NoteStreamViewModel> GetByID(string tenantCode, Guid noteStreamID);
        Task<Note[]> GetNoteStreamNotes(string tenantCode, Guid noteStreamID);
    }

    public class NoteStreamQueries : INoteStreamQueries
    {
        readonly HttpClient _httpClient;
        readonly IEventLogger _eventLogger;

        public NoteStreamQueries(HttpClient httpClient, IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        public virtual async Task<NoteStreamViewModel> GetByID(string tenantCode, Guid noteStreamID)
        {
            if (noteStreamID == default) throw new ArgumentException("NoteStreamID must be something real.");

            var responseContent = await _httpClient.GetStringAsync($"{tenantCode}/note-stream/{noteStreamID}");
            // A JSON body of null deserializes to null, which is passed on as a null view model
            // rather than as an exception.
            var stream = JsonConvert.DeserializeObject<Core.Domain.NoteStream.Model.NoteStream>(responseContent);

            if (stream != null)
            {
                var viewModel = new NoteStreamViewModel()
                {
                    _id = noteStreamID,
                    Notes = stream.Notes.Select(q => q.Value).ToList()
                };
                
                return viewModel;
            }

            return null;
        }

        public virtual async Task<bool> Exists(string tenantCode, Guid noteStreamID)
        {
            // Boolean.Parse accepts true or false in any letter case, with surrounding whitespace;
            // any other body throws FormatException.
            return Boolean.Parse(await _httpClient.GetStringAsync($"{tenantCode}/note-stream/{noteStreamID}/exists"));
        }

        public async Task<bool> HasNotes(string tenantCode, Guid noteStreamID)
        {
            return Boolean.Parse(await _httpClient.GetStringAsync($"{tenantCode}/note-stream/{noteStreamID}/hasnotes"));
        }


        public async Task<Note[]> GetNoteStreamNotes(string tenantCode, Guid noteStreamID)
        {
            // A null view model becomes an empty array, so a missing stream yields no notes;
            // Guid.Empty still throws ArgumentException from GetByID.
            return (await GetByID(tenantCode, noteStreamID))?.Notes.ToArray() ?? Array.Empty<Note>();
        }
    }
}
