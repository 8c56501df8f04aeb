/*
 * Saves a notable thing by calling the API while online, or by queuing an
 * UpsertNotableThingTaskParameters task in IndexedDB while offline. It then writes the item into
 * the tenant's repository from the NoteThingViewModel repository cache. The local write runs after
 * either branch, so an edit made offline appears locally at once.
 */
using B3.Data.Core.Repositories;
using Blazor.ConnectionStatusDetector;
using DnetIndexedDb;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.Queries.APIQueries;
using NS.UI.DataAccess.UIBackgroundTasks.Core;
using NS.UI.DataAccess.UIBackgroundTasks.Tasks;

namespace NS.UI.DataAccess.Commands.UICommands;

public sealed class NotableThingUICommands : INotableThingUICommands
{
    private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
    private readonly NSIndexedDb _indexDB;
    private readonly INotableThingAPICommands _notableThingAPICommands;
    private readonly IOfflineCache _offlineCache;
    private readonly INotableThingAPIQueries _notableThingQueries;
    /// <summary>
    /// Supplies one repository per tenant code. Startup registers it as an IndexedDB-backed cache
    /// over the scoped IDataListRecordCache.
    /// </summary>
    private IEntityRepositoryCache<NoteThingViewModel, Guid> _noteThingRepositoryCache;

    public NotableThingUICommands(
        IConnectionStatusDetectorService connectionStatusDetectorService
        , NSIndexedDb indexDB
        , INotableThingAPICommands notableThingAPICommands
        , IOfflineCache offlineCache
        , INotableThingAPIQueries notableThingQueries
        , IEntityRepositoryCache<NoteThingViewModel, Guid> noteThingRepositoryCache
    )
    {
        _connectionStatusDetectorService = connectionStatusDetectorService;
        _indexDB = indexDB;
        _notableThingAPICommands = notableThingAPICommands;
        _offlineCache = offlineCache;
        _notableThingQueries = notableThingQueries;
        _noteThingRepositoryCache = noteThingRepositoryCache;
    }

    public async Task Upsert(string tenantCode, NoteThingViewModel notableThing)
    {
        // Any IsOnline value other than true counts as offline. An exception from either the API
        // call or the queuing skips the local repository update below.
        if (_connectionStatusDetectorService.IsOnline == true)
        {
            // Save on the API
            await _notableThingAPICommands.Upsert(tenantCode, notableThing);
        }
        else
        {
            // The task holds the tenant code and the view model together.
            await UIBackgroundTaskManager.QueueTask(_indexDB
            , new UpsertNotableThingTaskParameters(tenantCode, notableThing) );
        }

        // Update the local index.
        await _noteThingRepositoryCache.GetRepositoryForTenant(tenantCode)
            .Upsert(notableThing, false);
    }
}
