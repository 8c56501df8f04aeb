/*
 * Declares reads that prefer a remote fetch and fall back to a local copy, plus direct cache reads
 * and writes by key.
 */
using B3.CQRS.Core.Base;
using B3.Data.Core;
using B3.Data.Core.Repositories;

namespace NS.UI.DataAccess.Cache;

    public interface IOfflineCache
    {
        Task<TItem> GetRemoteItemOrCached<TItem>(string cacheKey, Func<Task<TItem>> getRemoteItemRequest);
        Task<T> GetFromCache<T>(string key);
        Task UpsertInCache(string key, object data);

        /// <summary>
        /// This overload stores offline copies in a tenant repository keyed by Guid rather than
        /// under a string key, and refreshes them through a command that upsertCommandFunc builds
        /// from the fetched item.
        /// </summary>
        Task<TItem> GetRemoteItemOrCached<TItem>(IEntityRepositoryCache<TItem, Guid> repoCache, Func<TItem, DomainCommand> upsertCommandFunc, 
            string tenantCode, Guid itemID, Func<Task<TItem>> getRemoteItemRequest) where TItem : PersistableEntity;
    }
