/*
 * Reacts to NoteSaved, NoteStreamForMarkCreated and NoteStreamForSiteCreated by calling Touch on
 * the notable thing behind the affected note stream. Each handler passes the event's aggregate ID
 * and creator to TouchNotableThing. That method rebuilds the NoteStream aggregate from the event
 * store and picks a target by its RelatedRecordType. Site and asset streams touch their
 * RelatedRecordID directly. Mark streams look up the site mark read model and touch its
 * RelatedNotableThingID. Streams of any other type, such as record streams under a different list
 * name, touch nothing.
 */
using B3.CQRS.Core.Base;
using B3.CQRS.Core.EventStore;
using B3.CQRS.Core.ReadModel;
using B3.Data.Core.Repositories;
using B3.Common.ErrorHandling.Exceptions;
using B3.Common.Logging;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.NoteStream.Events;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Model;
using NS.Core.Repositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NS.Core.Domain.ProcessManagers
{
    public class NoteStreamProcessManager : ISubscribeToAsync<NoteSaved>, ISubscribeToAsync<NoteStreamForMarkCreated>, ISubscribeToAsync<NoteStreamForSiteCreated>
    {
        private INotableThingRepositoryFactory _notableThingRepositoryFactory;
        private IEventLogger _eventLogger;
        private IEventStore _eventStore;
        private IEntityRepositoryCache<SiteMark, Guid> _siteMarkEntityRepositoryCache;
        private IOptionsMonitor<NoteAPIConfiguration> _noteAPIConfigurationMonitor;
        private IServiceProvider _serviceProvider;

        public NoteStreamProcessManager(
            INotableThingRepositoryFactory notableThingRepositoryFactory,
            IErrorLogger errorLogger,
            IEventStore eventStore,
            IEntityRepositoryCache<SiteMark, Guid> siteMarkEntityRepositoryCache,
            IOptionsMonitor<NoteAPIConfiguration> noteAPIConfigurationOptions,
            IServiceProvider serviceProvider)
        {
            _notableThingRepositoryFactory = notableThingRepositoryFactory;
            _eventLogger = errorLogger;
            _eventStore = eventStore;
            _siteMarkEntityRepositoryCache = siteMarkEntityRepositoryCache;
            _noteAPIConfigurationMonitor = noteAPIConfigurationOptions;
            // Handed to AggregateFactory so it can rebuild NoteStream aggregates.
            _serviceProvider = serviceProvider;
        }

        // we use the source note stream/notablething relationship to keep NotableThing.DateUpdated current.

        private async Task TouchNotableThing(string tenantCode, Guid noteStreamID, string updatedBy)
        {
            // Read on every call, so a configuration change applies to the next event handled.
            var noteAPIConfiguration = _noteAPIConfigurationMonitor.CurrentValue;

            // get the note stream linked to this event before we get the notablething
            NS.Core.Domain.NoteStream.Model.NoteStream noteStream =
            await AggregateFactory.GetHydratedAggregate<NS.Core.Domain.NoteStream.Model.NoteStream>(
                noteStreamID,
                tenantCode,
                _eventStore,
                _serviceProvider,
                CancellationToken.None);

            // Site and asset match enum names, but marks match the literal "Mark" that NoteStream
            // writes when a mark stream is created; both places must change together.
            var isSite = noteStream.RelatedRecordType == NotableThingTypes.Site.ToString();
            var isAsset = noteStream.RelatedRecordType == NotableThingTypes.Asset.ToString();
            var isMark = noteStream.RelatedRecordType == "Mark";

            if (isSite || isAsset || isMark)
            {
                // The repository is fetched only when one of the three types can be touched.
                var notableThingRepository = await _notableThingRepositoryFactory.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);

                if (isSite || isAsset)
                {
                    var id = noteStream.RelatedRecordID;

                    // A default ID means the stream's creation event carried an empty ID; this is
                    // logged as an error instead of thrown, so handling of the event still
                    // completes.
                    if(id != default)
                    {
                        await notableThingRepository.Touch(id, updatedBy);
                    }
                    else
                    {
                        var err = new SimpleFriendlyException($"Could not find Thing with ID '{id}'", "Please make sure the records exists.");
                        _eventLogger.AddToErrorLog(err, LogMetaData.Create(tenantCode));
                    }
                }
                else if (isMark)
                {
                    // Site marks come from a per-tenant cached repository, using the same read
                    // model store tag as notable things.
                    var siteMarkRepo = _siteMarkEntityRepositoryCache.GetRepositoryForTenant(tenantCode, noteAPIConfiguration.ReadModelDataStoreTag);

                    var siteMarkForNoteStream = await siteMarkRepo.GetByID(noteStream.RelatedRecordID);

                    // A mark with no linked notable thing is skipped without logging, unlike the
                    // site and asset branch.
                    if(siteMarkForNoteStream.RelatedNotableThingID != default)
                    {
                        await notableThingRepository.Touch(siteMarkForNoteStream.RelatedNotableThingID, updatedBy);
                    }
                }
            }
        }

        /// <summary>
        /// Every saved note rebuilds the stream aggregate before touching its notable thing.
        /// </summary>
        public async Task Apply(NoteSaved e, string tenantCode)
        {
            await TouchNotableThing(tenantCode, e.AggregateID, e.CreatedBy);
        }

        public async Task Apply(NoteStreamForMarkCreated e, string tenantCode)
        {
            await TouchNotableThing(tenantCode, e.AggregateID, e.CreatedBy);
        }

        public async Task Apply(NoteStreamForSiteCreated e, string tenantCode)
        {
            await TouchNotableThing(tenantCode, e.AggregateID, e.CreatedBy);
        }
    }
}
