/// <summary>
/// Declares an asynchronous, tenant-scoped clear of site assets for a notable thing ID.
/// </summary>
public interface ISiteAssetCommands
{
    Task ClearAllSiteAssetsForNotableThing(string tenantCode, Guid notableThingID);
}
