/*
 * Keeps the site-asset read model in step with the event store. Each AssetForSiteCreated event
 * triggers a full rebuild of the asset's row rather than applying the event's fields directly.
 * Rebuild rehydrates the aggregate, looks up its status type for the color, upserts the SiteAsset
 * in the tenant's read-model store and then touches the related notable thing. Every repository is
 * chosen by tenant code and the ReadModelDataStoreTag from the current NoteAPI configuration.
 */
using B3.CQRS.Core;
using NS.Core.Domain.Asset.Model;
using NS.Core.Domain.Asset.Model.ValueObjects;
using B3.Data.Core.Repositories;
using B3.Common.Logging;
using B3.CQRS.Core.ReadModel;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Repositories;
using B3.CQRS.Core.EventStore;
using B3.CQRS.Core.Base;

namespace NS.Core.Domain.Asset.ReadModel.WriteHandlers
{
    public class SiteAssetWriterHandler : ISubscribeToAsync<Events.AssetForSiteCreated>
    {
        private readonly IEntityRepositoryCache<SiteAsset, Guid> _siteAssetEntityRepositoryCache;
        private readonly IEventStore _eventStore;
        private readonly IEntityRepositoryCache<NS.Core.Model.AssetStatusType, Guid> _assetStatusTypeEntityRepositoryCache;
        private readonly INotableThingRepositoryFactory _notableThingRepositoryFactory;
        private readonly IErrorLogger _errorLogger;
        private readonly IOptionsMonitor<NoteAPIConfiguration> _noteAPIConfigurationMonitor;
        private readonly IServiceProvider _serviceProvider;

        public SiteAssetWriterHandler(IEntityRepositoryCache<SiteAsset, Guid> siteAssetEntityRepositoryCache, IEventStore eventStore, IEntityRepositoryCache<NS.Core.Model.AssetStatusType, Guid> assetStatusTypeEntityRepositoryCache, INotableThingRepositoryFactory notableThingRepositoryFactory, IOptionsMonitor<NoteAPIConfiguration> noteAPIConfigurationOptionsMonitor, IErrorLogger errorLogger, IServiceProvider serviceProvider)
        {
            _siteAssetEntityRepositoryCache = siteAssetEntityRepositoryCache;
            _eventStore = eventStore;
            _assetStatusTypeEntityRepositoryCache = assetStatusTypeEntityRepositoryCache;
            _notableThingRepositoryFactory = notableThingRepositoryFactory;
            _errorLogger = errorLogger;
            _noteAPIConfigurationMonitor = noteAPIConfigurationOptionsMonitor;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Rebuilding from the full stream makes the write repeatable. Replaying the same event
        /// yields the same row, and DateUpdated reflects the newest event rather than the one being
        /// handled.
        /// </summary>
        private async Task Rebuild(Guid assetID, string tenantCode, string updatedBy)
        {
            (var asset, DomainEvent? domainEvent) = await AggregateFactory.GetHydratedAggregateWithLastEvent<Model.Asset>(assetID, tenantCode, _eventStore, _serviceProvider, CancellationToken.None);

            // A default aggregate ID means the stream produced no creation event, so there is
            // nothing to project.
            if (asset.AggregateID == default) {
                throw new Exception($"No active note stream found for mark id '{assetID}'.  You must use {nameof(Commands.CreateAssetForSite)} command first.");
            }

            // Read once, so the status lookup, upsert, error log and touch all use the same data
            // store tag.
            var noteAPIConfiguration = _noteAPIConfigurationMonitor.CurrentValue;

            // Resolves the asset's status friendly ID to a status type so the row can carry its
            // color. The row stores the type's own FriendlyID.
            var assetStatusType = await _assetStatusTypeEntityRepositoryCache.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag).GetByFriendlyID(asset.AssetStatusTypeFriendlyID, true);

            // _id is the asset ID, so repeated rebuilds overwrite one row. DateUpdated is the
            // Created time of the last event returned by the hydration call.
            SiteAsset siteAsset = new SiteAsset {
                _id = assetID,
                SiteAssetFriendlyID = asset.FriendlyID,
                RelatedNotableThingID = asset.RelatedNotableThingID,
                AssetNoteStreamID = asset.AssetNoteStreamID,
                Title = asset.Title,
                Description = asset.Description,
                IsActive = asset.IsActive,
                AssetDisplayIcon = asset.AssetDisplayIcon,
                AssetStatusTypeFriendlyID = assetStatusType.FriendlyID,
                AssetStatusColor = assetStatusType.ColorHex,
                Coordinates = asset.Coordinates,
                CreatedBy = asset.CreatedBy,
                OwnedBy = asset.OwnedBy,
                DateCreated = asset.DateCreated,
                DateUpdated = domainEvent!.Created,
            };

            var siteAssetEntityRepository = _siteAssetEntityRepositoryCache.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);
            // On failure, a friendly exception with the data store configuration is logged. The
            // original exception is then rethrown with its stack intact, so the notable thing is
            // not touched.
            try
            {
                await siteAssetEntityRepository.Upsert(siteAsset);
            }
            catch (Exception ex)
            {
                var dataStoreConfig = _siteAssetEntityRepositoryCache.GetDataStoreConfigurationAsDictionary(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);
                var exception = new B3.Common.ErrorHandling.Exceptions.SimpleFriendlyException($"Site Mark could not be saved. Error: {ex.Message}", $"Check the tenant configuration. ReadModelDataStoreTag = '{noteAPIConfiguration.ReadModelDataStoreTag}'");
                _errorLogger.AddToErrorLog(exception, dataStoreConfig, LogMetaData.Create(tenantCode));
                throw;
            }

            //touch the notable thing
            var notableThingRepository = await _notableThingRepositoryFactory.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);
            // Runs only after a successful upsert and marks the related notable thing as updated
            // by the event's creator.
            await notableThingRepository.Touch(asset.RelatedNotableThingID, updatedBy);
        }

        /// <summary>
        /// Beyond the event's aggregate ID and creator, its fields are not used, because the
        /// aggregate is reloaded from the store.
        /// </summary>
        public async Task Apply(Events.AssetForSiteCreated e, string tenantCode)
        {
            await Rebuild(e.AggregateID, tenantCode, e.CreatedBy);
        }
    }
}
