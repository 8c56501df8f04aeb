/*
 * Extends the lite NotableThing repository with an existence check and a Touch update whose
 * updatedBy is optional.
 */
using B3.Data.Core.Repositories;
using NS.Core.Model;

namespace NS.Core.Repositories;

public interface INotableThingRepository : IEntityRepositoryLite<NotableThing, Guid>
{
    Task Touch(Guid notableThingID, string? updatedBy = null);
    Task<bool> TestIfExists(Guid thingID);
}
