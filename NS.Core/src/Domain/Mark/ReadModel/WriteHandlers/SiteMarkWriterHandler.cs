/*
 * Keeps the site-mark read model in step with the event store. Each MarkForNotableThingCreated
 * event causes the mark's whole stream to be replayed and its SiteMark row rebuilt. Rebuild
 * hydrates the aggregate, upserts the row into the tenant's read-model store chosen by the current
 * ReadModelDataStoreTag, and then touches the related notable thing.
 */
using B3.CQRS.Core;
using B3.Data.Core.Repositories;
using B3.Common.Logging;
using B3.CQRS.Core.ReadModel;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Repositories;
using NS.Core.Domain.Mark.Model;
using B3.CQRS.Core.EventStore;
using B3.CQRS.Core.Base;
using NS.Core.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using NS.Core.Domain.Mark.Events;
using B3.Data.Core;
using B3.Common.ErrorHandling.Exceptions;
using B3.Data.Core.DapperContrib;

namespace NS.Core.Domain.Mark.ReadModel.WriteHandlers
{
    public class SiteMarkWriterHandler : ISubscribeToAsync<MarkForNotableThingCreated>
    {
        private readonly IEntityRepositoryCache<SiteMark, Guid> _siteMarkEntityRepositoryCache;
        private readonly IEventStore _eventStore;
        private readonly INotableThingRepositoryFactory _notableThingRepositoryFactory;
        private readonly IErrorLogger _errorLogger;
        private readonly IOptionsMonitor<NoteAPIConfiguration> _noteAPIConfigurationMonitor;
        private readonly IServiceProvider _serviceProvider;

        public SiteMarkWriterHandler(IEntityRepositoryCache<SiteMark, Guid> siteMarkEntityRepositoryCache, IEventStore eventStore, INotableThingRepositoryFactory notableThingRepositoryFactory, IOptionsMonitor<NoteAPIConfiguration> noteAPIConfigurationOptionsMonitor, IErrorLogger errorLogger, IServiceProvider serviceProvider)
        {
            _siteMarkEntityRepositoryCache = siteMarkEntityRepositoryCache;
            _eventStore = eventStore;
            _notableThingRepositoryFactory = notableThingRepositoryFactory;
            _errorLogger = errorLogger;
            _noteAPIConfigurationMonitor = noteAPIConfigurationOptionsMonitor;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Reloading the aggregate instead of using the event means repeated deliveries produce the
        /// same row, with DateUpdated taken from the newest event in the stream.
        /// </summary>
        private async Task Rebuild(Guid markID, string tenantCode, string updatedBy)
        {
            (var mark, DomainEvent? domainEvent) = await AggregateFactory.GetHydratedAggregateWithLastEvent<Model.Mark>(markID, tenantCode, _eventStore, _serviceProvider, CancellationToken.None);

            // A default aggregate ID means no creation event was found for markID, so there is
            // nothing to project.
            if (mark.AggregateID == default) {
                throw new Exception($"No active note stream found for mark id '{markID}'.  You must use {nameof(Commands.CreateMarkForNotableThing)} command first.");
            }

            // Keyed by markID, so each rebuild overwrites one row. Unlike the asset read model, no
            // status lookup is needed.
            SiteMark siteMark = new SiteMark {
                _id = markID,
                MarkFriendlyID = mark.FriendlyID,
                MarkNoteStreamID = mark.MarkNoteStreamID,
                Title = mark.Title,
                Coordinates = mark.Coordinates,
                CreatedBy = mark.CreatedBy,
                DateCreated = mark.DateCreated,
                DateUpdated = domainEvent!.Created,
                IsActive = mark.IsActive,
                OwnedBy = mark.OwnedBy,
                RelatedNotableThingID = mark.RelatedNotableThingID,
                Type = mark.Type
            };

            // Read once, so the upsert, error log and touch all use the same data store tag.
            var noteAPIConfiguration = _noteAPIConfigurationMonitor.CurrentValue;

            var siteMarkEntityRepository = _siteMarkEntityRepositoryCache.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);
            // Failures are logged with the store configuration and then rethrown unchanged, which
            // also skips the touch below.
            try
            {
                await siteMarkEntityRepository.Upsert(siteMark);
            }
            catch (Exception ex)
            {
                var dataStoreConfig = _siteMarkEntityRepositoryCache.GetDataStoreConfigurationAsDictionary(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);
                var exception = new SimpleFriendlyException($"Site Mark could not be saved. Error: {ex.Message}", $"Check the tenant configuration. ReadModelDataStoreTag = '{noteAPIConfiguration.ReadModelDataStoreTag}'");
                _errorLogger.AddToErrorLog(exception, dataStoreConfig, LogMetaData.Create(tenantCode));
                throw;
            }

            //touch the notable thing
            var notableThingRepository = await _notableThingRepositoryFactory.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);
            // Reached only after the upsert succeeds. It records the event creator as the updater
            // of the notable thing.
            await notableThingRepository.Touch(mark.RelatedNotableThingID, updatedBy);
        }

        /// <summary>
        /// Only the event's aggregate ID and creator are used. Everything else comes from the
        /// reloaded stream.
        /// </summary>
        public async Task Apply(MarkForNotableThingCreated e, string tenantCode)
        {
            await Rebuild(e.AggregateID, tenantCode, e.CreatedBy);
        }
    }
}
