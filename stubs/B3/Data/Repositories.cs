// Stand-in for the B3 framework (the maker's data core, which no registry serves): the repository
// interfaces, with the members the project calls.
namespace B3.Data.Core.Repositories;

public interface IEntityRepositoryLite<TEntity, TKey>
{
    Task<TEntity> GetByID(TKey id);
    Task Upsert(TEntity entity, bool includeManualDTOConversion = false);
    Task Delete(TKey id);
}

public interface IEntityRepository<TEntity, TKey> : IEntityRepositoryLite<TEntity, TKey>
{
    Task<IEnumerable<TEntity>> GetBy(string fieldName, object fieldValue, bool includeManualDTOConversion = false);
    Task<TEntity> GetByFriendlyID(string friendlyID, bool shouldTrimBeforeComparing = true);
}

/// <summary>One repository per tenant (and optional store tag).</summary>
public interface IEntityRepositoryCache<TEntity, TKey>
{
    IEntityRepository<TEntity, TKey> GetRepositoryForTenant(string tenantCode, string tag = null);

    /// <summary>What identifies the tenant's store, for error logs.</summary>
    IDictionary<string, object> GetDataStoreConfigurationAsDictionary(string tenantCode, string tag = null)
        => new Dictionary<string, object> { ["TenantCode"] = tenantCode, ["Tag"] = tag, ["EntityType"] = typeof(TEntity).Name };
}
