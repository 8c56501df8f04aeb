/*
 * UI-side note stream contract that matches INoteStreamAPICommands in every method except
 * deletion.
 */
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.UI.DataAccess.Commands.UICommands;

    public interface INoteStreamUICommands
    {
        Task SendSaveNoteCommand(string tenantCode, SaveNote saveNote);
        Task SendCreateNoteStreamForRecordCommand(string tenantCode, CreateNoteStreamForRecord createNoteStreamForRecord);
        Task SendCreateNoteStreamForSiteCommand(string tenantCode, CreateNoteStreamForSite createNoteStreamForSite);
        Task SendCreateNoteStreamForMarkCommand(string tenantCode, CreateNoteStreamForMark createNoteStreamForMark);
        Task<FileAttachment> UploadNoteFile(string fileBase64, string contentType, string imageRelativeFilePath);
        Task SendAddAttachmentCommand(string tenantCode, AddNoteAttachment attachment);
        /// <summary>
        /// Takes the stream and note IDs directly where the API contract takes a DeleteNote
        /// command, so callers do not build that command.
        /// </summary>
        Task SendDeleteNoteCommand(string tenantCode, Guid noteStreamID, Guid noteID);
    }
