/*
 * Contract for sending a create-mark-for-notable-thing command for a tenant.
 */
using NS.Core.Domain.Mark.Commands;

namespace NS.UI.DataAccess.Commands.APICommands;

    public interface IMarkAPICommands
    {
        Task SendCreateMarkForNotableThingCommand(string tenantCode, CreateMarkForNotableThing createMarkForNotableThing);
    }
