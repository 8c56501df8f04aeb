/*
 * Puts an offline cache in front of GroupQueries.GetGroups, keyed by tenant code, with the base
 * API call as the remote fetch. A null result becomes an empty array.
 */
using System.Net.Http;
using NS.Core.Model;
using NS.UI.DataAccess.Cache;
using System.Threading.Tasks;

namespace NS.UI.DataAccess.Queries;

public sealed class GroupQueriesWithOfflineSupport: GroupQueries
{
    private readonly IOfflineCache _offlineCache;

    public GroupQueriesWithOfflineSupport(HttpClient httpClient,
        IOfflineCache offlineCache) : base(httpClient)
    {
        _offlineCache = offlineCache;
    }
    
    public override async Task<Group[]> GetGroups(string tenantCode)
        => await _offlineCache.GetRemoteItemOrCached<Group[]>(tenantCode,
            async () => await base.GetGroups(tenantCode)) ?? [];
}
