namespace NS.Core.Repositories;

/// <summary>
/// Reaches the notable thing repository of a tenant, so server handlers can touch a thing.
/// </summary>
public interface INotableThingRepositoryFactory : ITenantDependentRepositoryFactory<INotableThingRepository>
{
}
