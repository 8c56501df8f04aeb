/*
 * Contract for a typed record store with calls to write, read one entry or all entries, and
 * delete, used by OfflineCache.
 */
namespace NS.UI.DataAccess.Cache;

    public interface IDataListRecordCache
    {
        Task UpsertInCache<T>(string key, T data);
        Task<T[]> GetFromCache<T>();
        Task<T> GetFromCache<T>(string key);
        Task DeleteFromCache<T>(string key);
    }
