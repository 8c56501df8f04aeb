/*
 * Replays background tasks queued in IndexedDB against the server APIs, in a polling cycle that
 * starts after the component first renders. Every ten seconds, if the connection detector reports
 * online, it pops tasks one at a time and decodes each by its task name. Each task is sent through
 * the matching API command service, and the pass stops at the first empty pop or failure; a failed
 * task is written back to IndexedDB. One cancellation token source links disposal to the loop, and
 * cancelling it ends the cycle.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BlazorComponentBus;
using Blazor.ConnectionStatusDetector;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.NoteStream.Commands;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.Model;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.Queries.UIQueries;
using NS.UI.DataAccess.UIBackgroundTasks.Core;
using NS.UI.DataAccess.UIBackgroundTasks.Tasks;
using Newtonsoft.Json;

namespace NS.UI.Components.UIBackgroundTasks
{
    public partial class UIBackgroundTasksHandler : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Shared by the polling loop and DisposeAsyncCore and never recreated, so once it is
        /// cancelled this component cannot restart polling.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new();

        [Inject]
        private IMarkAPICommands MarkAPICommands { get; set; } = default!;
        [Inject]
        private INotableThingAPICommands NotableThingAPICommands { get; set; } = default!;
        [Inject]
        private INoteStreamAPICommands NoteStreamAPICommands { get; set; } = default!;

        [Inject]
        private IConnectionStatusDetectorService ConnectionStatusDetectorService { get; set; } = default!;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        /// <summary>
        /// Acts as the queue: tasks are popped from it, and failed ones are written back into it.
        /// </summary>
        [Inject]
        private NSIndexedDb IndexedDb { get; set; } = default!;
        [Inject]
        private INoteStreamUIQueries NoteStreamQueries { get; set; } = default!;

        [Inject]
        private ComponentBus Bus { get; set; } = default!;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Started only on the first render, so each component runs one polling cycle. The
                // returned task is discarded, so exceptions from it, including the cancellation
                // thrown by the delay, are not observed here.
                _ = Task.Run(HandlePendingTasks);
            }
        }

        private async Task HandlePendingTasks()
        {
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                // Connectivity is read once per pass. If it drops during the drain, the failing
                // send is caught below and the item is requeued.
                if (ConnectionStatusDetectorService.IsOnline)
                {
                    //pop one task and handle it until no more pending items exist

                    do
                    {
                        var pendingQueueItem = await UIBackgroundTaskManager.PopPendingTask(IndexedDb);

                        if (pendingQueueItem is not null)
                        {
                            try
                            {
                                await HandleTask(pendingQueueItem, _cancellationTokenSource.Token);
                            }
                            catch (Exception)
                            {
                                // A task that fails to replay goes back under its own key, so it is
                                // the first one tried on the next pass, ten seconds on.
                                await IndexedDb.UpdateItems(new List<UIBackgroundTaskQueueItem> { pendingQueueItem });
                                // Leaving the drain here keeps a failing item from being popped
                                // and retried in a tight loop; the rest of the queue waits for the
                                // next pass.
                                break;
                            }
                        }

                        // A null pop means the queue is empty, which ends this pass.
                        if (pendingQueueItem is null)
                        {
                            //exit the loop
                            break;
                        }

                    } while (!_cancellationTokenSource.IsCancellationRequested);
                }
                else
                {
                    Console.WriteLine($"{nameof(UIBackgroundTasksHandler)}.{nameof(HandlePendingTasks)}: the app is offline. Sleep for {10_000}ms.");
                }

                // Runs after both online and offline passes. If the token is cancelled during the
                // wait, Task.Delay throws TaskCanceledException and the cycle ends there.
                await Task.Delay(10_000, _cancellationTokenSource.Token);
                // Each pass awaits the next one, so the cycle goes on as a chain of nested calls
                // until cancellation.
                await HandlePendingTasks();
            }
        }

        /// <summary>
        /// Routes by TaskName. All names but one are the full CLR type name of a domain command;
        /// the other is the literal key "upsert-notable-thing". A name matching no branch returns
        /// normally, so the popped item is not written back. Decoded values are asserted non-null:
        /// JSON of null leads to a NullReferenceException, which the caller catches before
        /// requeuing the item.
        /// </summary>
        private async Task HandleTask(UIBackgroundTaskQueueItem pendingQueueItem, CancellationToken cancellationToken)
        {
            if (pendingQueueItem.TaskName == typeof(CreateNoteStreamForRecord).FullName)
            {
                // Decoding takes two stages. The outer parameters carry the tenant code and the
                // command as its own JSON string, which is then decoded into the concrete type;
                // for example, a SaveNote item yields a tenant code and inner JSON that become a
                // SaveNote sent through SendSaveNoteCommand.
                var cmdParameters = JsonConvert.DeserializeObject<DomainCommandTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                var cmd = JsonConvert.DeserializeObject<CreateNoteStreamForRecord>(cmdParameters.DomainCommandJSON)!;
                await NoteStreamAPICommands.SendCreateNoteStreamForRecordCommand(cmdParameters.TenantCode, cmd);
            }
            else if (pendingQueueItem.TaskName == typeof(SaveNote).FullName)
            {
                var cmdParameters = JsonConvert.DeserializeObject<DomainCommandTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                var cmd = JsonConvert.DeserializeObject<SaveNote>(cmdParameters.DomainCommandJSON)!;
                await NoteStreamAPICommands.SendSaveNoteCommand(cmdParameters.TenantCode, cmd);
            }
            else if (pendingQueueItem.TaskName == typeof(AddNoteAttachment).FullName)
            {
                var cmdParameters = JsonConvert.DeserializeObject<DomainCommandTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                var cmd = JsonConvert.DeserializeObject<AddNoteAttachment>(cmdParameters.DomainCommandJSON)!;
                await NoteStreamAPICommands.SendAddAttachmentCommand(cmdParameters.TenantCode, cmd);
            }
            else if (pendingQueueItem.TaskName == typeof(DeleteNote).FullName)
            {
                var cmdParameters = JsonConvert.DeserializeObject<DomainCommandTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                var cmd = JsonConvert.DeserializeObject<DeleteNote>(cmdParameters.DomainCommandJSON)!;
                await NoteStreamAPICommands.SendDeleteNoteCommand(cmdParameters.TenantCode, cmd);
            }
            else if (pendingQueueItem.TaskName == "upsert-notable-thing")
            {
                // Unlike the domain command tasks, these parameters hold the view model directly,
                // with no inner command JSON.
                var upsertTaskParameters = JsonConvert.DeserializeObject<UpsertNotableThingTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                await NotableThingAPICommands.Upsert(upsertTaskParameters.TenantCode, upsertTaskParameters.NoteThingViewModel);
            }
            else if (pendingQueueItem.TaskName == typeof(CreateMarkForNotableThing).FullName)
            {
                var cmdParameters = JsonConvert.DeserializeObject<DomainCommandTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                var cmd = JsonConvert.DeserializeObject<CreateMarkForNotableThing>(cmdParameters.DomainCommandJSON)!;
                await MarkAPICommands.SendCreateMarkForNotableThingCommand(cmdParameters.TenantCode, cmd);
            }else if (pendingQueueItem.TaskName == typeof(CreateNoteStreamForMark).FullName)
            {
                var cmdParameters = JsonConvert.DeserializeObject<DomainCommandTaskParameters>(pendingQueueItem.TaskParametersJSON)!;
                var cmd = JsonConvert.DeserializeObject<CreateNoteStreamForMark>(cmdParameters.DomainCommandJSON)!;
                await NoteStreamAPICommands.SendCreateNoteStreamForMarkCommand(cmdParameters.TenantCode, cmd);
            }
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                // Only JSDisconnectedException is swallowed; any other exception propagates to the
                // caller.
                await DisposeAsyncCore();
            }
            catch (JSDisconnectedException)
            {
                //ignore
            }

            GC.SuppressFinalize(this);
        }

        //https://learn.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-disposeasync#implement-both-dispose-and-async-dispose-patterns
        public async ValueTask DisposeAsyncCore()
        {
            // Only cancels. A task already being replayed finishes, then the loop condition ends
            // the drain, while a pending delay is woken at once.
            _cancellationTokenSource.Cancel();
        }
    }
}
