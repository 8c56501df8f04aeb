/*
 * Contract for looking up a tenant's notable things, either by ID or by matching a named field
 * against a value.
 */
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.APIQueries;

    public interface INotableThingAPIQueries
    {
        Task<NoteThingViewModel[]> GetByFieldValue(string tenantCode, string fieldName, string fieldValue);
        Task<NoteThingViewModel> GetByID(string tenantCode, Guid id);
    }
