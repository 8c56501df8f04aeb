/*
 * Declares tenant-scoped reads of site assets, by notable thing or ID.
 */
using NS.Core.Domain.Asset.ReadModel;

public interface ISiteAssetQueries
{
    Task<SiteAsset[]> GetSiteAssetsForNotableThing(string tenantCode, Guid notableThingID);
    Task<SiteAsset> GetByID(string tenantCode, Guid id);
}
