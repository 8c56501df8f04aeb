/*
 * UI-side counterpart of ISiteMarkAPIQueries, with identical signatures.
 */
using NS.Core.Domain.Mark.ReadModel;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.UIQueries;

    public interface ISiteMarkUIQueries
    {
        Task<SiteMark[]> GetSiteMarksForNotableThing(string tenantCode, Guid notableThingID);
        Task<MarkViewModel> GetByID(string tenantCode, Guid id);
    }
