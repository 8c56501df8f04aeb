/*
 * Contract for fetching a tenant's checklists, either those linked to one record or those for a
 * start date.
 */
using NS.Core.Model;

namespace NS.UI.DataAccess.Queries;

    public interface IChecklistQueries
    {
        Task<Checklist[]> GetChecklistsForRecordID(string tenantCode, Guid relatedRecordID);
        Task<Checklist[]> GetChecklistsForStartDate(string tenantCode, DateTime startDate);
    }
