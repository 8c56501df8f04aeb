using B3.Common.ErrorHandling.Exceptions;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using B3.Data.Core.Dictionaries;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;


namespace NS.UI.DataAccess.Commands.APICommands
{

    /// <summary>
    /// Posts note stream commands as JSON to tenant-scoped routes and uploads files straight to the
    /// note file endpoint.
    /// </summary>
    public class NoteStreamAPICommands : INoteStreamAPICommands
    {
        private readonly HttpClient _httpClient;
        private readonly IErrorLogger _errorLogger;
        private readonly IOptionsSnapshot<NoteClientAppConfiguration> _noteClientAppConfigurationSnapshot;

        public NoteStreamAPICommands(HttpClient httpClient, IErrorLogger errorLogger, IOptionsSnapshot<NoteClientAppConfiguration> noteClientAppConfigurationSnapshot)
        {
            _httpClient = httpClient;
            _errorLogger = errorLogger;
            _noteClientAppConfigurationSnapshot = noteClientAppConfigurationSnapshot;
        }

        /// <summary>
        ///     Sends the save note command.
        /// </summary>
        public virtual async Task SendSaveNoteCommand(string tenantCode, SaveNote saveNote)
        {
            var notesJson = saveNote.ToJson();
            var result = await _httpClient.PostAsync($"NoteStreamCommands/{tenantCode}/SaveNote",
                new StringContent(notesJson, System.Text.Encoding.UTF8, "application/json"));

            // A failed response is logged and then thrown, so callers must catch it; nothing is
            // retried here.
            if (!result.IsSuccessStatusCode)
            {
                var ex = new GeneralServiceException(result, "save the note", "Please check the form and try again.");
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }

        public virtual async Task SendCreateNoteStreamForRecordCommand(string tenantCode, CreateNoteStreamForRecord createNoteStreamForRecord)
        {
            var notesJson = createNoteStreamForRecord.ToJson();
            var result = await _httpClient.PostAsync($"NoteStreamCommands/{tenantCode}/CreateNoteStreamForRecord",
                new StringContent(notesJson, System.Text.Encoding.UTF8, "application/json"));

            if (!result.IsSuccessStatusCode)
            {
                var ex = new GeneralServiceException(result, "create a record note stream", "Please check the form and try again.");
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }

        public async Task SendCreateNoteStreamForSiteCommand(string tenantCode, CreateNoteStreamForSite createNoteStreamForSite)
        {
            var notesJson = createNoteStreamForSite.ToJson();
            var result = await _httpClient.PostAsync($"NoteStreamCommands/{tenantCode}/CreateNoteStreamForSite",
                new StringContent(notesJson, System.Text.Encoding.UTF8, "application/json"));

            if (!result.IsSuccessStatusCode)
            {
                var ex = new GeneralServiceException(result, "create a site note stream", "Please check the form and try again.");
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }

        public async Task SendCreateNoteStreamForMarkCommand(string tenantCode, CreateNoteStreamForMark createNoteStreamForMark)
        {
            var notesJson = createNoteStreamForMark.ToJson();
            var result = await _httpClient.PostAsync($"NoteStreamCommands/{tenantCode}/CreateNoteStreamForMark",
                new StringContent(notesJson, System.Text.Encoding.UTF8, "application/json"));

            if (!result.IsSuccessStatusCode)
            {
                // The message uses the mark title when it is set and falls back to the friendly ID
                // when the title is null.
                var ex = new GeneralServiceException(result, $"create a note stream for the mark '{createNoteStreamForMark.MarkTitle ?? createNoteStreamForMark.MarkFriendlyID}'", "Please check the mark and try again.");
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }

        /// <summary>
        /// Unsupported content types, bad base64, network failures and error responses all reach
        /// the catch, are logged and then rethrown.
        /// </summary>
        public async Task<FileAttachment> UploadNoteFile(string fileBase64, string contentType, string imageRelativeFilePath)
        {

            try
            {
                // This runs first so an unsupported type throws NotSupportedException before any
                // bytes are decoded or sent.
                var fileExtension = GetFileExtension(contentType);
                // The name is the UTC time on a 24-hour clock, down to the millisecond.
                var newFileName = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + fileExtension;

                byte[] fileData = Convert.FromBase64String(fileBase64);

                using MemoryStream memStream = new MemoryStream(fileData);
                using StreamContent memStreamContent = new StreamContent(memStream);
                using MultipartFormDataContent content = new MultipartFormDataContent
                                {
                                    { memStreamContent, "file", newFileName }
                                };
                // This only raises the header when the computed length is below the stream length,
                // by adding the stream length to it.
                if (content.Headers.ContentLength < memStream.Length)
                {
                    content.Headers.ContentLength += memStream.Length;
                }
                // Uploads go to the configured API URL rather than the base address of the
                // injected HttpClient.
                var serviceHostBaseAddress = _noteClientAppConfigurationSnapshot.Value.NoteStreamAPIURL;
                // The relative path is appended unencoded, so any slashes in it become extra URL
                // segments.
                var uriNoteFile = $"{serviceHostBaseAddress.EnsureNoLastSlash()}/NoteFile/AddingThumbnail/{imageRelativeFilePath}";
                memStream.Position = 0; //if we force a retry on a http fault, then we need to reset to the start. But beware of the esisting content header being reset as well.
                // A separate HttpClient is used because the injected one has a different base
                // address; it is disposed after this one request.
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(uriNoteFile, content);
                    // A non-object body makes deserialization throw.
                    Dictionary<string, dynamic?> jsonResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(await response.Content.ReadAsStringAsync())!;

                    // Failure is detected by the status code or by an "error" key in the JSON.
                    if (!response.IsSuccessStatusCode || jsonResponse.ContainsKey("error"))
                    {
                        throw new Exception($"An error occurred posting content to {uriNoteFile}.  Error: {jsonResponse.GetSafeStringValue("error")}");
                    }

                    return new FileAttachment()
                    {
                        FileName = jsonResponse.GetSafeStringValue("FileName"),
                        ContentType = contentType,
                        RelativeFilePath = imageRelativeFilePath,
                        AbsoluteFileURL = jsonResponse.GetSafeStringValue("FileLocatedAtURL"),
                        ThumbnailFileName = jsonResponse.GetSafeStringValue("ThumbnailFileName"),
                        ThumbnailRelativeFilePath = imageRelativeFilePath,
                        ThumbnailAbsoluteFileURL = jsonResponse.GetSafeStringValue("ThumbnailLocatedAtURL")
                    };
                }
            }
            catch (Exception ex)
            {
                // No tenant code is available here, so the log entry carries an empty tenant and
                // the relative path instead.
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create("", imageRelativeFilePath)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw;
            }
        }
        /// <summary>
        /// Maps a MIME type to a file extension, for example "image/jpeg" to ".jpg"; any other type
        /// throws NotSupportedException.
        /// </summary>
        private string GetFileExtension(string contentType)
        {
            switch (contentType)
            {
                case "application/pdf":
                    return ".pdf";
                case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                    return ".xlsx";
                case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                    return ".docx";
                case "application/vnd.openxmlformats-officedocument.presentationml.presentation":
                    return ".pptx";
                case "application/msword":
                    return ".doc";
                case "application/vnd.ms-excel":
                    return ".xls";
                case "application/vnd.ms-powerpoint":
                    return ".ppt";
                case "image/png":
                    return ".png";
                case "image/jpeg":
                    return ".jpg";
                case "image/gif":
                    return ".gif";
                default:
                    throw new NotSupportedException($"Content type '{contentType}' is not supported");
            }
        }

        public async Task SendAddAttachmentCommand(string tenantCode, AddNoteAttachment attachment)
        {
            var notesJson = attachment.ToJson();
            var result = await _httpClient.PostAsync($"NoteStreamCommands/{tenantCode}/AddNoteAttachment",
                new StringContent(notesJson, System.Text.Encoding.UTF8, "application/json"));

            if (!result.IsSuccessStatusCode)
            {
                var ex = new GeneralServiceException(result, "save attachment", "Please check the form and try again.");
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }

        public async Task SendDeleteNoteCommand(string tenantCode, DeleteNote deleteNote)
        {
            var notesJson = deleteNote.ToJson();
            var result = await _httpClient.PostAsync($"NoteStreamCommands/{tenantCode}/DeleteNote",
               new StringContent(notesJson, System.Text.Encoding.UTF8, "application/json"));

            if (!result.IsSuccessStatusCode)
            {
                var ex = new GeneralServiceException(result, "delete note", "Please check the form and try again.");
                _errorLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }
    }
}
