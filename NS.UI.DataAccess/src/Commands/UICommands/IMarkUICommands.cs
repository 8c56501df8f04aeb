/*
 * UI-side contract with the same mark creation signature as IMarkAPICommands.
 */
using NS.Core.Domain.Mark.Commands;

namespace NS.UI.DataAccess.Commands.UICommands;

    public interface IMarkUICommands
    {
        Task SendCreateMarkForNotableThingCommand(string tenantCode, CreateMarkForNotableThing createMarkForNotableThing);
    }
