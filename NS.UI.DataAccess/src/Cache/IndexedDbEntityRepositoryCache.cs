/*
 * Hands out one IndexedDbEntityRepository per tenant code, creating it on first request and
 * reusing it afterwards from a concurrent dictionary. Every repository wraps the single injected
 * record cache, whose keys hold no tenant code. Records written through any tenant's repository
 * therefore land under the same keys.
 */
using B3.Data.Core;
using B3.Data.Core.Repositories;
using System.Collections.Concurrent;

namespace NS.UI.DataAccess.Cache
{
    public sealed class IndexedDbEntityRepositoryCache<TEntity> : IEntityRepositoryCache<TEntity, Guid> where TEntity : PersistableEntity
    {
        private readonly ConcurrentDictionary<string, IEntityRepository<TEntity, Guid>> _entityRepositories;
        private readonly IDataListRecordCache _dataListRecordCache;

        /// <summary>
        ///     Initializes a new instance of the <see cref="IndexedDbEntityRepositoryCache{TEntity}" /> class.
        /// </summary>
        public IndexedDbEntityRepositoryCache(IDataListRecordCache dataListRecordCache)
        {
            _entityRepositories = new ConcurrentDictionary<string, IEntityRepository<TEntity, Guid>>();
            _dataListRecordCache = dataListRecordCache;
        }

        public IEntityRepository<TEntity, Guid> GetRepositoryForTenant(string tenantCode, string tag = null)
        {
            // This class never removes entries, so a tenant found by ContainsKey is still present
            // for the indexer read.
            if (_entityRepositories.ContainsKey(tenantCode))
                return _entityRepositories[tenantCode];

            var newRepo = new IndexedDbEntityRepository<TEntity>(_dataListRecordCache);

            //https://codereview.stackexchange.com/questions/195203/storing-dynamically-chosen-repositories-in-the-cache-class
            try
            {
                // TryAdd returns false rather than throwing when the tenant is already present.
                // The caller then keeps its new instance, which wraps the same record cache as the
                // stored one.
                _entityRepositories.TryAdd(tenantCode, newRepo);
            }
            catch (Exception)
            {
                //another thread may already have added a repository for this tenant
            }

            return newRepo;
        }
    }
}
