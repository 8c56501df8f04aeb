/*
 * Extends the lite repository for thing-to-group link records with lookups by group and by
 * thing-and-group pair, both returning collections that may be empty.
 */
using B3.Data.Core.Repositories;
using NS.Core.Model;

namespace NS.Core.Repositories;

public interface INotableThing2GroupRepository : IEntityRepositoryLite<NotableThing2Group, Guid>
{
    Task<IEnumerable<NotableThing2Group>> GetByGroupID(Guid groupID);
    Task<IEnumerable<NotableThing2Group>> GetByThingIDAndGroupID(Guid thingID, Guid groupID);
}
