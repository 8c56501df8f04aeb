/*
 * Declares sending a create-asset-for-site command under a tenant code.
 */
using NS.Core.Domain.Asset.Commands;

public interface IAssetCommands
{
    Task SendCreateAssetForSiteCommand(string tenantCode, CreateAssetForSite createAssetForSite);
}
