/*
 * Contract for clearing all site marks of one notable thing within a tenant.
 */
namespace NS.UI.DataAccess.Commands;

    public interface ISiteMarkCommands
    {
        Task ClearAllSiteMarksForNotableThing(string tenantCode, Guid notableThingID);
    }
