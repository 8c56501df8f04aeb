/*
 * Adapts the record cache to the entity repository interfaces, keying each entity by its Guid
 * rendered as a string. Only Delete, GetByID, Upsert and the two- and three-parameter GetBy
 * overloads reach the cache. Every other member throws NotSupportedException.
 */
using B3.Data.Core;
using B3.Data.Core.Repositories;

namespace NS.UI.DataAccess.Cache
{
    public sealed class IndexedDbEntityRepository<TEntity> : IEntityRepository<TEntity, Guid>, IEntityRepositoryLite<TEntity, Guid> where TEntity : PersistableEntity
    {
        private IDataListRecordCache _cache;
        public IndexedDbEntityRepository(IDataListRecordCache cache)
        {
            _cache = cache;
        }

        public Task Create(TEntity entity)
        {
            throw new NotSupportedException();
        }

        public async Task Delete(Guid id)
        {
            await _cache.DeleteFromCache<TEntity>(id.ToString());
        }

        public Task DeleteBy(string fieldName, object fieldValue)
        {
            throw new NotSupportedException();
        }

        public Task DeleteBy(string fieldName1, object fieldValue1, string fieldName2, object fieldValue2)
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<TEntity>> GetAll()
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<TEntity>> GetBy(Tuple<string, object>[] fieldNamesAndValues, string comparisonOperator = "AND")
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<TEntity>> GetBy(Tuple<string, object>[] fieldNamesAndValues, DateTime filterFromDateUTC, DateTime filterToDateUTC, string dateFilterFieldName, string comparisonOperator = "AND")
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<TEntity>> GetBy(DateTime filterFromDateUTC, DateTime filterToDateUTC, string dateFilterFieldName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ignores fieldName and fieldValue. It returns every cached record whose stored type name
        /// matches TEntity, leaving out rows that fail to deserialize.
        /// </summary>
        public async Task<IEnumerable<TEntity>> GetBy(string fieldName, object fieldValue)
        {
            return await _cache.GetFromCache<TEntity>();
        }

        /// <summary>
        /// Delegates to the overload above, so includeManualDTOConversion has no effect on the
        /// result.
        /// </summary>
        public Task<IEnumerable<TEntity>> GetBy(string fieldName, object fieldValue, bool includeManualDTOConversion = false)
        {
            return GetBy(fieldName, fieldValue);
        }

        public Task<TEntity> GetByFriendlyID(string friendlyID)
        {
            throw new NotSupportedException();
        }

        public Task<TEntity> GetByFriendlyID(string friendlyID, bool shouldTrimBeforeComparing = true)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the same id.ToString() key form as Upsert and Delete, so all three must keep
        /// rendering the Guid the same way. An id with no row returns default(TEntity).
        /// </summary>
        public async Task<TEntity> GetByID(Guid id)
        {
            return await _cache.GetFromCache<TEntity>(id.ToString());
        }

        public Task Update(TEntity entity)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Keys the row by entity._id, so an Upsert followed by GetByID with that same Guid reads
        /// back this record.
        /// </summary>
        public async Task Upsert(TEntity entity, bool includeManualDTOConversion = false)
        {
            await _cache.UpsertInCache<TEntity>(entity._id.ToString(), entity);
        }

        public Task UpsertMatchedOnFriendlyID(TEntity entity)
        {
            throw new NotSupportedException();
        }
    }
}
