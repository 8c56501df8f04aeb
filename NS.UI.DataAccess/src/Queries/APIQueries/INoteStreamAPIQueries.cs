/*
 * Contract for note stream reads per tenant: whether a stream exists, whether it has notes, and
 * the stream itself.
 */
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.APIQueries;

    public interface INoteStreamAPIQueries
    {
        Task<bool> Exists(string tenantCode, Guid noteStreamID);
        Task<bool> HasNotes(string tenantCode, Guid noteStreamID);
        Task<NoteStreamViewModel> GetByID(string tenantCode, Guid noteStreamID);
    }
