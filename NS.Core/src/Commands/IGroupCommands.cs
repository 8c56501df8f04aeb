/*
 * Declares tenant-scoped commands that attach a child group to a parent group or detach it.
 */
namespace NS.Core.Commands;

public interface IGroupCommands
{
    Task AddChildGroup(string tenantCode, Guid parentGroupID, Guid groupID);
    Task DeleteChildGroup(string tenantCode, Guid parentGroupID, Guid groupID);
}
