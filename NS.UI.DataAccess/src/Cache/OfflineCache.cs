/*
 * Serves reads that go to the remote source while the connection detector reports online and fall
 * back to local copies when it does not. The string-keyed overload appends the type's full name to
 * each key, so one key used with two types maps to two entries. When online, it writes each remote
 * result to the record store, or deletes the entry if the result is null, so a later offline read
 * sees the latest answer. The repository overload instead dispatches an upsert command built from
 * the fetched item, and when offline it reads the tenant's repository by ID. Offline reads return
 * whatever is stored and make no remote call.
 */
using B3.CQRS.Core.Base;
using B3.Data.Core;
using B3.Data.Core.Repositories;
using Blazor.ConnectionStatusDetector;

namespace NS.UI.DataAccess.Cache;

    public sealed class OfflineCache : IOfflineCache
    {
        private readonly B3.CQRS.Core.CQRS.IMessageDispatcher _messageDispatcher;
        private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
        private readonly IDataListRecordCache _dataListRecordCache;
        
        public OfflineCache(IConnectionStatusDetectorService connectionStatusDetectorService,
                            IDataListRecordCache dataListRecordCache,
                            B3.CQRS.Core.CQRS.IMessageDispatcher messageDispatcher)
        {
            _connectionStatusDetectorService = connectionStatusDetectorService;
            _dataListRecordCache = dataListRecordCache;
            _messageDispatcher = messageDispatcher;
        }

        public async Task<T> GetFromCache<T>(string cacheKey)
        {
            // For example, key "notes" with T as NoteStreamViewModel becomes
            // "notes.NS.UI.DataAccess.Cache.ViewModels.NoteStreamViewModel". This must match the
            // suffix built in GetRemoteItemOrCached, or entries stored there would not be found
            // here.
            string extendedCacheKey = cacheKey + "." + typeof(T).FullName;
            return await _dataListRecordCache.GetFromCache<T>(extendedCacheKey);
        }

        public async Task<TItem> GetRemoteItemOrCached<TItem>(string cacheKey,
            Func<Task<TItem>> getRemoteItemRequest)
        {
            string extendedCacheKey = cacheKey + "." + typeof(TItem).FullName;
            
            //check if the device is online then attempt to get from API
            if (_connectionStatusDetectorService.IsOnline)
            {
                TItem item = await getRemoteItemRequest();
                // A null remote result deletes the cached entry, so a later offline read does not
                // return an item the remote source no longer returned.
                if (item == null)
                    await _dataListRecordCache.DeleteFromCache<TItem>(extendedCacheKey);
                else
                    await _dataListRecordCache.UpsertInCache(extendedCacheKey, item);

                return item;
            }
            
            //get item from cache
            return await _dataListRecordCache.GetFromCache<TItem>(extendedCacheKey);
        }

        public async Task<TItem> GetRemoteItemOrCached<TItem>(IEntityRepositoryCache<TItem, Guid> repoCache,
                                                                    Func<TItem, DomainCommand> upsertCommandFunc, 
                                                                    string tenantCode, Guid itemID, Func<Task<TItem>> getRemoteItemRequest) 
            where TItem : PersistableEntity
        {
            IEntityRepository<TItem, Guid> repo = repoCache.GetRepositoryForTenant(tenantCode);
            
            //check if the device is online then attempt to get from API
            if (_connectionStatusDetectorService.IsOnline)
            {
                TItem item = await getRemoteItemRequest();
                // The repository is not written directly here. The fetched item is turned into a
                // command and sent for this tenant. A null item sends nothing and leaves any
                // cached copy as it was.
                if (item != null)
                 await _messageDispatcher.SendCommand(upsertCommandFunc(item), tenantCode);

                return item;
            }
            
            //get item from cache
            return await repo.GetByID(itemID);
        }

        /// <summary>
        /// Writes under the key exactly as given, with no type suffix. GetFromCache finds such an
        /// entry only if the caller's key already ends with "." and the type's full name.
        /// </summary>
        public async Task UpsertInCache(string key, object data)
        {
            await _dataListRecordCache.UpsertInCache(key, data);
        }
    }
