/*
 * UI-side counterpart of INotableThingAPICommands, with the same upsert signature.
 */
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Commands.UICommands;

    public interface INotableThingUICommands
    {
        Task Upsert(string tenantCode, NoteThingViewModel notableThing);
    }
