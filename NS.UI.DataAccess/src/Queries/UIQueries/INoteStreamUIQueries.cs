/*
 * UI-side note stream reads per tenant: the notes of one stream as an array, or the whole stream
 * view model.
 */
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.UIQueries;

    public interface INoteStreamUIQueries
    {
        Task<Note[]> GetNoteStreamNotes(string tenantCode, Guid noteStreamID);
        Task<NoteStreamViewModel> GetByID(string tenantCode, Guid noteStreamID);
    }
