/*
 * Declares tenant-scoped commands that link a thing to a group, returning a nullable Guid, or
 * unlink it, returning a bool.
 */
namespace NS.Core.Commands;
public interface INotableThingCommands
{
    Task<Guid?> LinkThingWithGroup(string tenantCode, Guid thingID, Guid groupID);
    Task<bool> UnlinkThingFromGroup(string tenantCode, Guid thingID, Guid groupID);
}
