/*
 * Contract for upserting a notable thing view model for a tenant.
 */
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Commands.APICommands;

    public interface INotableThingAPICommands
    {
        Task Upsert(string tenantCode, NoteThingViewModel notableThing);
    }
