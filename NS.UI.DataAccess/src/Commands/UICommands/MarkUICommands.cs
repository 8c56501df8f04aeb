/*
 * Sends the create-mark-for-notable-thing command straight to the API while online. While offline
 * it stores the command as a queued background task in IndexedDB instead. In both cases the same
 * command is then sent through the local IMessageDispatcher, so the Mark command handlers and the
 * MarkWriteHandler subscribers registered at startup see the mark without waiting for the server.
 */
using B3.CQRS.Core.CQRS;
using Blazor.ConnectionStatusDetector;
using DnetIndexedDb;
using NS.Core.Domain.Mark.Commands;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.UIBackgroundTasks.Core;
using NS.UI.DataAccess.UIBackgroundTasks.Tasks;

namespace NS.UI.DataAccess.Commands.UICommands;

public sealed class MarkUICommands : IMarkUICommands
{
    private readonly IMessageDispatcher _messageDispatcher;
    private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
    private readonly IMarkAPICommands _markAPICommands;
    private readonly NSIndexedDb _indexDB;

    public MarkUICommands(
        IMessageDispatcher messageDispatcher
        , IConnectionStatusDetectorService connectionStatusDetectorService
        , IMarkAPICommands markAPICommands
        , NSIndexedDb indexDB)
    {
        _messageDispatcher = messageDispatcher;
        _connectionStatusDetectorService = connectionStatusDetectorService;
        _markAPICommands = markAPICommands;
        _indexDB = indexDB;
    }

    public async Task SendCreateMarkForNotableThingCommand(string tenantCode, CreateMarkForNotableThing createMarkForNotableThing)
    {
        // Any IsOnline value other than true takes the offline branch. If the API call throws, the
        // exception propagates and the command is not dispatched locally.
        if (_connectionStatusDetectorService.IsOnline == true)
        {
            // Save on the API
            await _markAPICommands.SendCreateMarkForNotableThingCommand(tenantCode, createMarkForNotableThing);
        }
        else
        {
            // The queued parameters hold both the tenant code and the command.
            await UIBackgroundTaskManager.QueueTask(_indexDB,
            new DomainCommandTaskParameters(tenantCode, createMarkForNotableThing) { 
                TaskCompletedComponentBusCallbackName = "todo" });
        }

        // Post on the IMessageDispatcher
        await _messageDispatcher.SendCommand(createMarkForNotableThing, tenantCode);
    } // SendCreateMarkForNotableThingCommand
} // Class
