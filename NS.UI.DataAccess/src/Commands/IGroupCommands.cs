/*
 * Contract for group changes per tenant: upserting or deleting a group, and linking or unlinking
 * child groups and things under a parent group ID.
 */
using NS.API.Core.Model;
using NS.Core.Model;

namespace NS.UI.DataAccess.Commands;

    public interface IGroupCommands
    {
        Task AddChildGroup(string tenantCode, Guid groupID, LinkGroupChildEntityRequest request);
        Task AddChildThing(string tenantCode, Guid groupID, LinkGroupChildEntityRequest request);
        Task DeleteChildGroup(string tenantCode, Guid groupID, Guid childGroupID);
        Task DeleteChildThing(string tenantCode, Guid groupID, Guid thingID);
        Task DeleteGroup(string tenantCode, Guid groupID);
        Task UpsertGroup(string tenantCode, UpsertGroupRequest request);
    }
