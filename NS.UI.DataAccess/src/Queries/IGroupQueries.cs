/*
 * Contract for reading all of a tenant's groups, or one group by ID.
 */
using NS.Core.Model;

namespace NS.UI.DataAccess.Queries;

    public interface IGroupQueries
    {
        Task<Group[]> GetGroups(string tenantCode);
        Task<Group> GetGroup(string tenantCode, Guid groupID);
    }
