/*
 * UI-side counterpart of INotableThingAPIQueries, with the same field-value and ID lookups.
 */
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.UIQueries;

    public interface INotableThingUIQueries
    {
        Task<NoteThingViewModel[]> GetByFieldValue(string tenantCode, string fieldName, string fieldValue);
        Task<NoteThingViewModel> GetByID(string tenantCode, Guid id);
    }
