/*
 * Declares the asynchronous note-stream write calls: saving and deleting a note, creating a note
 * stream for a record, a site or a mark, uploading a file and adding an attachment, each taking
 * the tenant code first.
 */
using Newtonsoft.Json;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.DataAccess.Cache.ViewModels;
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using Microsoft.Extensions.Http;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace NS.UI.DataAccess.Commands
{
    public interface INoteStreamCommands
    {
        Task SendSaveNoteCommand(string tenantCode, SaveNote saveNote);
        Task SendCreateNoteStreamForRecordCommand(string tenantCode, CreateNoteStreamForRecord createNoteStreamForRecord);
        Task SendCreateNoteStreamForSiteCommand(string tenantCode, CreateNoteStreamForSite createNoteStreamForSite);
        Task SendCreateNoteStreamForMarkCommand(string tenantCode, CreateNoteStreamForMark createNoteStreamForMark);
        /// <summary>
        /// The file arrives as base64 text with its content type and a relative path, and this call
        /// yields a FileAttachment rather than a bare Task.
        /// </summary>
        Task<FileAttachment> UploadNoteFile(string tenantCode, string fileBase64, string contentType, string imageRelativeFilePath);
        Task SendAddAttachmentCommand(string tenantCode, AddNoteAttachment attachment);
        Task SendDeleteNoteCommand(string tenantCode, DeleteNote deleteNote);
    }
}
