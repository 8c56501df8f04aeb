/*
 * Routes note stream commands by connectivity. When the detector reports online, commands go
 * straight to the API commands; otherwise they are queued as background tasks stored in IndexedDB.
 * Most commands are then also sent through the local message dispatcher, whichever path was taken.
 * Site stream creation is the exception and only goes to the API. File uploads are not sent
 * anywhere here: a temporary attachment carrying the data inline is returned instead.
 */
using B3.CQRS.Core.CQRS;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.Cache;
using Blazor.ConnectionStatusDetector;
using NS.UI.DataAccess.UIBackgroundTasks.Tasks;
using NS.UI.DataAccess.UIBackgroundTasks.Core;
using NS.UI.DataAccess.HtmlHelpers;

namespace NS.UI.DataAccess.Commands.UICommands
{
    public class NoteStreamUICommands : INoteStreamUICommands
    {
        private readonly IMessageDispatcher _messageDispatcher;
        private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
        private readonly NSIndexedDb _indexDB;
        private readonly INoteStreamAPICommands _noteStreamAPICommands;

        public NoteStreamUICommands(IMessageDispatcher messageDispatcher,
            IConnectionStatusDetectorService connectionStatusDetectorService,
            NSIndexedDb indexDB,
            INoteStreamAPICommands noteStreamAPICommands)
        {
            _messageDispatcher = messageDispatcher;
            _connectionStatusDetectorService = connectionStatusDetectorService;
            _indexDB = indexDB;
            _noteStreamAPICommands = noteStreamAPICommands;
        }


        /// <summary>
        /// Order matters. If the API call throws, the local dispatch below never runs and nothing
        /// is queued. When offline, the queue write must succeed before the dispatch runs.
        /// </summary>
        public async Task SendSaveNoteCommand(string tenantCode, SaveNote saveNote)
        {
            if (_connectionStatusDetectorService.IsOnline)
            {
                await _noteStreamAPICommands.SendSaveNoteCommand(tenantCode, saveNote);
            }
            else
            {
                // On the offline path, the command is wrapped together with its tenant code and
                // persisted through the IndexedDB store instead of being sent.
                await UIBackgroundTaskManager.QueueTask(_indexDB,
                    new DomainCommandTaskParameters(tenantCode, saveNote)
                    {
                        TaskCompletedComponentBusCallbackName = "todo"
                    });
            }

            // Runs on both paths, so local handlers see the command whether it went to the API or
            // into the queue.
            await _messageDispatcher.SendCommand(saveNote, tenantCode);
        }

        public async Task SendCreateNoteStreamForRecordCommand(string tenantCode, CreateNoteStreamForRecord createNoteStreamForRecord)
        {
            if (_connectionStatusDetectorService.IsOnline)
            {
                await _noteStreamAPICommands.SendCreateNoteStreamForRecordCommand(tenantCode, createNoteStreamForRecord);
            }
            else
            {
                await UIBackgroundTaskManager.QueueTask(_indexDB,
                    new DomainCommandTaskParameters(tenantCode, createNoteStreamForRecord)
                    {
                        TaskCompletedComponentBusCallbackName = "todo"
                    });
            }

            await _messageDispatcher.SendCommand(createNoteStreamForRecord, tenantCode);
        }

        public async Task SendCreateNoteStreamForSiteCommand(string tenantCode, CreateNoteStreamForSite createNoteStreamForSite)
        { 
            // Has no offline branch and no local dispatch. It behaves exactly like the API
            // command, including logging and throwing on a failed status.
            await _noteStreamAPICommands.SendCreateNoteStreamForSiteCommand(tenantCode, createNoteStreamForSite);
        }

        public async Task SendCreateNoteStreamForMarkCommand(string tenantCode, CreateNoteStreamForMark createNoteStreamForMark)
        {
            if (_connectionStatusDetectorService.IsOnline)
            {
                await _noteStreamAPICommands.SendCreateNoteStreamForMarkCommand(tenantCode, createNoteStreamForMark);
            }
            else
            {
                await UIBackgroundTaskManager.QueueTask(_indexDB,
                    new DomainCommandTaskParameters(tenantCode, createNoteStreamForMark)
                    {
                        TaskCompletedComponentBusCallbackName = "todo"
                    });
            }

            await _messageDispatcher.SendCommand(createNoteStreamForMark, tenantCode);
        }

        /// <summary>
        /// Never contacts the server and contains no await, so it completes synchronously. The
        /// result points both the full and the thumbnail URL at the same inline data URL, and it
        /// reuses one generated name for both.
        /// </summary>
        public async Task<FileAttachment> UploadNoteFile(string fileBase64, string contentType, string imageRelativeFilePath)
        {
            // The name is the UTC time on a 24-hour clock, down to the millisecond.
            var imageFileNameForCache = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + ".png";
            // The data URL is labelled with the file's own content type.
            var imageDataUrl = HtmlImageHelper.GenerateDataUrl(contentType, fileBase64);
            // The generated name always ends in .png, while ContentType keeps whatever value the
            // caller passed.
            var tempAttachment = new FileAttachment
            {
                FileName = imageFileNameForCache,
                ContentType = contentType,
                AbsoluteFileURL = imageDataUrl,
                ThumbnailAbsoluteFileURL = imageDataUrl,
                ThumbnailFileName = imageFileNameForCache,
                RelativeFilePath = imageRelativeFilePath,
                ThumbnailRelativeFilePath = imageRelativeFilePath,
            };

            return tempAttachment;
        }
        /// <summary>
        /// Follows the same send-or-queue, then dispatch, sequence as SendSaveNoteCommand.
        /// </summary>
        public async Task SendAddAttachmentCommand(string tenantCode, AddNoteAttachment addNoteAttachment)
        {
            if (_connectionStatusDetectorService.IsOnline)
            {
                await _noteStreamAPICommands.SendAddAttachmentCommand(tenantCode, addNoteAttachment);
            }
            else
            {
                await UIBackgroundTaskManager.QueueTask(_indexDB,
                    new DomainCommandTaskParameters(tenantCode, addNoteAttachment)
                    {
                        TaskCompletedComponentBusCallbackName = "todo"
                    });
            }

            await _messageDispatcher.SendCommand(addNoteAttachment, tenantCode);
        }

        public async Task SendDeleteNoteCommand(string tenantCode, Guid noteStreamID, Guid noteID)
        {
            // The command is built here rather than by the caller. This one instance is used for
            // the API send, the queued task and the local dispatch, so all three carry the same
            // ID.
            var deleteNoteCommand = new DeleteNote()
            {
                AggregateID = noteStreamID,
                NoteID = noteID,
                CreatedBy = "todo",
                ID = Guid.NewGuid() //better to come from the server, otherwise we cant track the save/failure
            };

            if (_connectionStatusDetectorService.IsOnline)
            {
                await _noteStreamAPICommands.SendDeleteNoteCommand(tenantCode, deleteNoteCommand);
            }
            else
            {
                await UIBackgroundTaskManager.QueueTask(_indexDB,
                    new DomainCommandTaskParameters(tenantCode, deleteNoteCommand)
                    {
                        TaskCompletedComponentBusCallbackName = "todo"
                    });
            }

            // Reached on both paths unless the API send or the queue write throws first.
            await _messageDispatcher.SendCommand(deleteNoteCommand, tenantCode);
        }
    }
}
