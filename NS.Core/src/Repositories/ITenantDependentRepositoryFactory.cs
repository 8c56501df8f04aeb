namespace NS.Core.Repositories;

/// <summary>
/// General factory for sub-model repositories where the underlying persistence will use
/// a subfolder or similar per tenant (i.e., per agency)
/// </summary>
public interface ITenantDependentRepositoryFactory<TRepository>
{
    /// <summary>
    /// tag is optional and picks a store variant within the tenant; null means the default.
    /// </summary>
    Task<TRepository> GetRepositoryForTenant(string tenantCode, string? tag = null);
}
