/*
 * Extends the lite Group repository, keyed by Guid, with existence and child-group checks.
 */
using B3.Data.Core.Repositories;
using NS.Core.Model;

namespace NS.Core.Repositories;

public interface IGroupRepository : IEntityRepositoryLite<Group, Guid>
{
    Task<bool> TestIfHasChildGroups(Guid groupID);
    Task<bool> TestIfExists(Guid groupID);
}
