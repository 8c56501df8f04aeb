/*
 * Stores any object as a JSON row in the IndexedDB store, keyed by the type's short name plus a
 * caller key. UpsertInCache and the keyed GetFromCache and DeleteFromCache all build the same
 * composite key, so two entity types can hold records with an equal key without overwriting each
 * other. The parameterless GetFromCache works differently: it scans every row and matches on the
 * stored full type name.
 */
using NS.UI.DataAccess.Cache.Model;
using Newtonsoft.Json;

namespace NS.UI.DataAccess.Cache
{
    public sealed class DataListRecordCache : IDataListRecordCache
    {
        private readonly NSIndexedDb _store;

        public DataListRecordCache(NSIndexedDb store)
        {
            _store = store;
        }

        /// <summary>
        /// Reads the existing row first to choose between add and update. On update, the original
        /// DateCreated and ItemType are carried over, and only ItemData and DateUpdated change.
        /// </summary>
        public async Task UpsertInCache<T>(string key, T item)
        {
            string extendedKey = BuildKeyNameForEntity<T>(key);
            string itemData = JsonConvert.SerializeObject(item);
            CachedItem? cachedItem = await _store.GetByKey<string, CachedItem>(extendedKey);
            var now = DateTime.UtcNow;
            if (cachedItem == null)
            {
                await _store.AddItems(new List<CachedItem>() { new CachedItem() {
                    Id = extendedKey,
                    DateCreated = now,
                    DateUpdated = now,
                    ItemData = itemData,
                    ItemType = item!.GetType().FullName!            
                    }
                });
            }
            else
            {
                await _store.UpdateItems(new List<CachedItem>() { new CachedItem() {
                    Id = extendedKey,
                    ItemData = itemData,
                    DateCreated = cachedItem.DateCreated,
                    DateUpdated = now,
                    ItemType = cachedItem.ItemType
                    }
                });
            }
        }

        /// <summary>
        /// For example, T = Note with key "42" gives "Note|42".
        /// </summary>
        private string BuildKeyNameForEntity<T>(string key)
        {
            //need to do this to ensure keys dont clash
            return typeof(T).Name + "|" + key;
        }

        /// <summary>
        /// This returns every cached record stored as type T, and silently skips records that fail
        /// to deserialize as T.
        /// </summary>
        public async Task<T[]> GetFromCache<T>()
        {
            // Loads every row in the store and filters in memory by comparing ItemType with the
            // full name of T.
            var items = (await _store.GetAll<CachedItem>()).Where(q => q.ItemType == typeof(T).FullName);
            //We are just getting the one type from the cache, as designed, so no reason for the deserializer to need to know about inheritance
            List<T> results = new List<T>();

            foreach (var item in items)
            {
                try
                {
                    results.Add(JsonConvert.DeserializeObject<T>(item.ItemData)!);
                }
                catch
                {
                }
            }

            return results.ToArray();
        }

        public async Task<T> GetFromCache<T>(string key)
        {
            string extendedKey = BuildKeyNameForEntity<T>(key);
            CachedItem? cachedItem = await _store.GetByKey<string, CachedItem>(extendedKey);
            if (cachedItem != null)
                return JsonConvert.DeserializeObject<T>(cachedItem.ItemData!)!;
            else
                return default(T)!;
        }

        public async Task DeleteFromCache<T>(string key)
        {
            string extendedKey = BuildKeyNameForEntity<T>(key);
            await _store.DeleteByKey<string, CachedItem>(extendedKey);
        }
    }
}
