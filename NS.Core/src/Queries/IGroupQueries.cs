/*
 * Declares a tenant-scoped check of whether a group is linked with any things.
 */
namespace NS.Core.Queries;

public interface IGroupQueries
{
    Task<bool> TestIfGroupLinkedWithThings(string tenantCode, Guid groupID);
}
