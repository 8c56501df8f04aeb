/*
 * Contract for note stream calls per tenant: sending save, create, add-attachment and delete
 * commands. It also uploads a base64 file with its content type and relative path, which returns a
 * FileAttachment.
 */
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.UI.DataAccess.Commands.APICommands;

    public interface INoteStreamAPICommands
    {
        Task SendSaveNoteCommand(string tenantCode, SaveNote saveNote);
        Task SendCreateNoteStreamForRecordCommand(string tenantCode, CreateNoteStreamForRecord createNoteStreamForRecord);
        Task SendCreateNoteStreamForSiteCommand(string tenantCode, CreateNoteStreamForSite createNoteStreamForSite);
        Task SendCreateNoteStreamForMarkCommand(string tenantCode, CreateNoteStreamForMark createNoteStreamForMark);
        Task<FileAttachment> UploadNoteFile(string fileBase64, string contentType, string imageRelativeFilePath);
        Task SendAddAttachmentCommand(string tenantCode, AddNoteAttachment attachment);
        /// <summary>
        /// Deletion here takes a full DeleteNote command, whereas the UI contract takes separate
        /// stream and note IDs.
        /// </summary>
        Task SendDeleteNoteCommand(string tenantCode, DeleteNote deleteNote);
    }
