/*
 * Contract for site mark reads: all marks of a notable thing as SiteMark values, or one mark by ID
 * as a MarkViewModel.
 */
using NS.Core.Domain.Mark.ReadModel;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Queries.APIQueries;

    public interface ISiteMarkAPIQueries
    {
        Task<SiteMark[]> GetSiteMarksForNotableThing(string tenantCode, Guid notableThingID);
        Task<MarkViewModel> GetByID(string tenantCode, Guid id);
    }
