/*
 * Serves site marks to the UI. Marks for a notable thing go through the offline cache, with the
 * API call as the remote fetch. A single mark by ID follows an online write-through with an
 * offline fallback: the API result is upserted into the tenant repository, or the local copy is
 * deleted when the API returns null.
 */
using System;
using System.Threading.Tasks;
using Blazor.ConnectionStatusDetector;
using B3.Data.Core;
using B3.Data.Core.Repositories;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Model;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Queries.APIQueries;

namespace NS.UI.DataAccess.Queries.UIQueries;

public sealed class SiteMarkUIQueries: ISiteMarkUIQueries
{
    private readonly IOfflineCache _offlineCache;
    private readonly IEntityRepositoryCache<MarkViewModel, Guid> _markRepositoryCache;
    private readonly ISiteMarkAPIQueries _siteMarkAPIQueries;
    private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
    
    
    public SiteMarkUIQueries(IOfflineCache offlineCache, ISiteMarkAPIQueries siteMarkAPIQueries,
        IEntityRepositoryCache<MarkViewModel, Guid> markRepositoryCache,
        IConnectionStatusDetectorService connectionStatusDetectorService)
    {
        _offlineCache = offlineCache;
        _siteMarkAPIQueries = siteMarkAPIQueries;
        _markRepositoryCache = markRepositoryCache;
        _connectionStatusDetectorService = connectionStatusDetectorService;
    }
    
    public async Task<SiteMark[]> GetSiteMarksForNotableThing(string tenantCode, Guid notableThingID)
    {
        // The cache key joins the tenant code and the thing ID with a dot, as in t1.<guid>. A null
        // result becomes an empty array.
        return 
            await _offlineCache.GetRemoteItemOrCached<SiteMark[]>($"{tenantCode}.{notableThingID}",
                async () => await _siteMarkAPIQueries.GetSiteMarksForNotableThing(tenantCode, notableThingID)) ?? [];
    }
    
    public async Task<MarkViewModel> GetByID(string tenantCode, Guid id)
    {
        var repo = _markRepositoryCache.GetRepositoryForTenant(tenantCode);
        
        if(_connectionStatusDetectorService.IsOnline)
        {
            // Online, an empty Guid makes the API layer throw ArgumentException before any request
            // is sent. Offline, the same ID simply goes to the repository.
            var item = await _siteMarkAPIQueries.GetByID(tenantCode, id);
            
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
        
        return await repo.GetByID(id);
    }
}
