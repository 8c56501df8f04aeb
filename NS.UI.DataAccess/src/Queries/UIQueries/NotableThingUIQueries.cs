/*
 * Serves notable things to the UI, from the API when online and from a per-tenant local repository
 * when offline. Online reads write through to that repository. GetByID upserts the fetched item,
 * or deletes the local copy when the API gives null. GetByFieldValue upserts each returned item.
 * The connection state is read once per call, and that single reading decides which path the whole
 * call takes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Blazor.ConnectionStatusDetector;
using B3.Data.Core;
using B3.Data.Core.Repositories;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Queries.APIQueries;
using NS.UI.DataAccess.UIQueries;

namespace NS.UI.DataAccess.Queries.UIQueries;

public sealed class NotableThingUIQueries: INotableThingUIQueries
{
    private readonly IEntityRepositoryCache<NoteThingViewModel, Guid> _noteThingRepositoryCache;
    private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
    private readonly INotableThingAPIQueries _notableThingAPIQueries;

    
    public NotableThingUIQueries(IConnectionStatusDetectorService connectionStatusDetectorService,
        INotableThingAPIQueries notableThingAPIQueries,
        IEntityRepositoryCache<NoteThingViewModel, Guid> noteThingRepositoryCache)
    {
        _connectionStatusDetectorService = connectionStatusDetectorService;
        _noteThingRepositoryCache = noteThingRepositoryCache;
        _notableThingAPIQueries = notableThingAPIQueries;
    }
    

    public async Task<NoteThingViewModel> GetByID(string tenantCode, Guid id)
    {
        var repo = _noteThingRepositoryCache.GetRepositoryForTenant(tenantCode);
        
        if(_connectionStatusDetectorService.IsOnline)
        {
            var item = await _notableThingAPIQueries.GetByID(tenantCode, id);
            
            if(item == null)
            {
                await repo.Delete(id);
            }
            else
            {
                await repo.Upsert(item, includeManualDTOConversion: false);
            }

            return item;
        }
        
        // On the offline path the local repository's answer is returned as is, whether or not it
        // holds the item.
        return await repo.GetByID(id);
    }

    public async Task<NoteThingViewModel[]?> GetByFieldValue(string tenantCode, string fieldName, string fieldValue)
    {
        var repo = _noteThingRepositoryCache.GetRepositoryForTenant(tenantCode);
        
        if (_connectionStatusDetectorService.IsOnline)
        {
            var items = await _notableThingAPIQueries.GetByFieldValue(tenantCode, fieldName, fieldValue);

            foreach (var item in items)
            {
                await repo.Upsert(item, includeManualDTOConversion: false);
            }
            
            return items.ToArray();
        }
        
        // Offline, the repository matches fieldName against fieldValue itself. The escaping the
        // API layer applies to the value plays no part here.
        return (await repo.GetBy(fieldName, fieldValue, includeManualDTOConversion: false)).ToArray();
    }
}
