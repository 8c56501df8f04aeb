/*
 * Projects each MarkForNotableThingCreated event into the tenant's cached MarkViewModel
 * repository, so marks can be read locally.
 */
using B3.CQRS.Core.ReadModel;
using B3.Data.Core.Repositories;
using NS.Core.Domain.Mark.Events;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Cache.WriteHandlers;

    internal sealed class MarkWriteHandler : ISubscribeToAsync<MarkForNotableThingCreated>
    {
        private readonly IEntityRepositoryCache<MarkViewModel, Guid> _nsCache;

        public MarkWriteHandler(IEntityRepositoryCache<MarkViewModel, Guid> nsCache)
        {
            _nsCache = nsCache;
        }

        public async Task Apply(MarkForNotableThingCreated e, string tenantCode)
        {
            // The event's aggregate ID becomes the entry key. Applying the same event again
            // replaces that entry with the same values rather than adding a second one.
            await _nsCache.GetRepositoryForTenant(tenantCode).Upsert(
                new MarkViewModel
                {
                    _id = e.AggregateID,
                    MarkFriendlyID = e.MarkFriendlyID,
                    Title = e.Title,
                    Type = e.Type,
                    Coordinates = e.Coordinates,
                    RelatedNotableThingID = e.RelatedNotableThingID,
                });
        }
    }
