/*
 * A Blazor form that builds one new note, uploads an image for it to the note stream API, and
 * passes the finished note to the parent through OnSubmit. Images come in two ways: a file input
 * handled by MobileUploadedFile, which may shrink the image in the browser first, or a base64 data
 * URL in imgUrl that is decoded at submit. Both routes end in ProcessCapturedImageFile, which
 * posts the bytes as multipart form data and adds a FileAttachment built from the reply to the
 * shared _noteModel. Each handler logs its errors and keeps the message in _errorMessage instead
 * of rethrowing.
 */
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using B3.Common.SessionState;
using B3.Data.Core.Dictionaries;
using B3.UI.Components.Basic.InputComponents;
using BlazorCurrentDevice;
using KristofferStrube.Blazor.FileSystemAccess;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using NS.Core.Configuration;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Domain.Services.ImageProcessing;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Commands.UICommands;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NS.UI.Components
{
    public partial class AddImageNoteFormForThing : ComponentBase, IAsyncDisposable
    {
        [Inject] BlazorCurrentDevice.IBlazorCurrentDeviceService BlazorCurrentDeviceService { get; set; }
        [Inject] private IOptionsSnapshot<NoteClientAppConfiguration> NoteClientAppConfigurationSnapshot { get; set; }
        [Inject] private INotableThingUICommands NotableThingCommands { get; set; }
        [Inject] private INoteStreamUICommands NoteStreamCommands { get; set; }
        [Inject] private IUserSessionState UserSessionState { get; set; }
        [Inject] private SfDialogService DialogService { get; set; }
        [Inject] private IFileSystemAccessService FileSystemAccessService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IEventLogger EventLogger { get; set; }

        /// <summary>
        /// Read as a data URL: HandleValidSubmit decodes only the text after the first comma, and
        /// when there is no comma IndexOf gives -1, the start becomes 0, and the whole string is
        /// decoded.
        /// </summary>
        string imgUrl;

        /// <summary>
        /// Read limit per file: 8 * 1024 * 1024 = 8,388,608 bytes are passed to OpenReadStream, and
        /// a larger file makes the read throw, which MobileUploadedFile catches and logs.
        /// </summary>
        private int _maxFileSizeInMB = 8;

        /// <summary>
        /// One instance serves the whole component: the EditContext validates it, uploads add
        /// attachments to it, and this same object is handed to OnSubmit, so attachments from
        /// several uploads build up before submit.
        /// </summary>
        NS.Core.Domain.NoteStream.Model.Parts.Note _noteModel = new NS.Core.Domain.NoteStream.Model.Parts.Note();

        /// <summary>
        /// Used twice: it is appended to the upload URL path and stored as both RelativeFilePath
        /// and ThumbnailRelativeFilePath on each attachment.
        /// </summary>
        [Parameter]
        public string ImageRelativeFilePath { get; set; }

        [Parameter]
        public EventCallback<Note> OnSubmit { get; set; }

        [Parameter]
        public EventCallback OnCancelled { get; set; }

        /// <summary>
        /// A new Guid is made on each initialization, so every instance of the form has its own
        /// value.
        /// </summary>
        public Guid ComponentID { get; private set; }

        private EditContext _editContext;
        private string _errorMessage;
        protected override void OnInitialized()
        {
            try
            {
                _errorMessage = null;

                ComponentID = Guid.NewGuid();

                //Set some default data for our Note. (Calling it model for the sake of keeping track of things???
                _noteModel.DateCreated = DateTime.UtcNow;
                _noteModel.CreatedBy = "test";
                _noteModel.NoteType = "General";

                // Binding the EditContext to _noteModel means the form validates and edits the
                // same object that is later submitted.
                _editContext = new EditContext(_noteModel);
                _editContext.SetFieldCssClassProvider(new MyFieldCssClassProvider());
                _editContext.OnFieldChanged += (x,y) =>
                {
                };
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                EventLogger.AddToErrorLog(ex);
            }
            
        }
        bool _isLandscapeOrientation = true;
        private bool _hideIconCaptions;
        

        /// <summary>
        /// The first render only clears the error and asks for another render, so the device checks
        /// run from the second render on.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                    _errorMessage = null;
                    StateHasChanged();
                }
                else
                {
                    var hideIconCaptions = await BlazorCurrentDeviceService.Portrait();

                    // Mobile is only queried when Portrait is true, so captions hide only on a
                    // portrait mobile device; a desktop in portrait gives false. The field is set
                    // after rendering without StateHasChanged, so the change shows on the next
                    // render.
                    if (hideIconCaptions)
                    {
                        hideIconCaptions = await BlazorCurrentDeviceService.Mobile();
                    }

                    _hideIconCaptions = hideIconCaptions;
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                EventLogger.AddToErrorLog(ex);
            }
        }
        

        /// <summary>
        /// Hands the name and bytes to a JavaScript function named saveFile; a failing call is
        /// logged and stored, not thrown to the caller.
        /// </summary>
        public async Task SaveFile(string fileName, byte[] data)
        {
            try
            {
                await JSRuntime.InvokeVoidAsync("saveFile", fileName, data);
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                EventLogger.AddToErrorLog(ex);
            }
        }

        protected async Task HandleValidSubmit(EditContext context)
        {
            try
            {
                // Makes sure the list exists before any upload adds to it.
                if (_noteModel.FileAttachments.IsNullOrEmpty())
                {
                    _noteModel.FileAttachments = new List<FileAttachment>();
                }

                if (!string.IsNullOrEmpty(imgUrl))
                {
                    var comma = imgUrl.IndexOf(',') + 1;
                    var memStream = new MemoryStream(Convert.FromBase64String(imgUrl[comma..]));
                    // This route always labels the attachment image/png, whatever the data URL
                    // header says.
                    await ProcessCapturedImageFile(memStream, "image/png");
                }

                // ProcessCapturedImageFile catches its own errors, so OnSubmit still runs after a
                // failed upload, and the note goes out without that attachment.
                await OnSubmit.InvokeAsync(_noteModel);
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                EventLogger.AddToErrorLog(ex);
            }
        }

        private async Task ProcessCapturedImageFile(MemoryStream memStream, string contentType)
        {
            try
            {
                // The name is the UTC time on a 24-hour clock down to the millisecond, and it always
                // ends in .png whatever contentType is passed in.
                var uploadedFileName = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");

                // Set the file extension for the file name.
                uploadedFileName += ".png";


                // A new HttpClient is made for each upload and disposed when it ends.
                using (var client = new HttpClient())
                {
                    using (var content =
                        new MultipartFormDataContent())
                    {
                        //We don't want to convert the image again, so because will need memstream again we will need to reset the position.
                        memStream.Position = 0;

                        // StreamContent sends from, and sizes the file by, the position the stream
                        // has when it is made. After CopyToAsync the position sits at the end, so
                        // without the rewind above, the request would not carry the file.
                        var fileContent = new StreamContent(memStream);                        
                        // The server reads the upload from the form field named "file".
                        content.Add(fileContent, "file", uploadedFileName);
                        
                        // With ImageRelativeFilePath "notes/42" the request goes to the configured
                        // base URL, after EnsureNoLastSlash, followed by
                        // /NoteFile/AddingThumbnail/notes/42.
                        var serviceURL = $"{NoteClientAppConfigurationSnapshot.Value.NoteStreamAPIURL.EnsureNoLastSlash()}/NoteFile/AddingThumbnail/{ImageRelativeFilePath}";

                        var response = await client.PostAsync(serviceURL, content);
                        // The reply body is read as a JSON object into a string-keyed dictionary,
                        // so a body that is not a JSON object throws here and is caught below.
                        var resultDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(await response.Content.ReadAsStringAsync());

                        // A refused upload answers with an error status or an "error" key, and no file.
                        if (!response.IsSuccessStatusCode || resultDictionary.ContainsKey("error"))
                        {
                            // The throw is caught by this method's own catch, so the message ends
                            // up in _errorMessage and no attachment is added.
                            throw new Exception($"An error occurred posting content to {serviceURL}.  Error: {resultDictionary.GetSafeStringValue("error")}");
                        }

                        // Checked again because MobileUploadedFile calls this method directly
                        // without going through HandleValidSubmit.
                        if (_noteModel.FileAttachments.IsNullOrEmpty())
                        {
                            _noteModel.FileAttachments = new List<FileAttachment>();
                        }

                        // The file and thumbnail names and URLs come from the reply keys, while
                        // the content type is whatever the caller passed in.
                        _noteModel.FileAttachments.Add
                        (
                            new FileAttachment()
                            {
                                FileName = resultDictionary.GetSafeStringValue("FileName"),
                                ContentType = contentType,
                                RelativeFilePath = ImageRelativeFilePath,
                                AbsoluteFileURL = resultDictionary.GetSafeStringValue("FileLocatedAtURL"),

                                ThumbnailFileName = resultDictionary.GetSafeStringValue("ThumbnailFileName"),
                                ThumbnailRelativeFilePath = ImageRelativeFilePath,
                                ThumbnailAbsoluteFileURL = resultDictionary.GetSafeStringValue("ThumbnailLocatedAtURL"),
                            }
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                EventLogger.AddToErrorLog(ex);
            }
        }


        /// <summary>
        /// Disposes the injected file system access service; the empty catch means disposal never
        /// throws.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (FileSystemAccessService != null)
            {
                try
                {
                    _errorMessage = null;
                    await FileSystemAccessService.DisposeAsync();
                }
                catch { }
            }
        }

        

        /// <summary>
        /// Handles the file input: the file is read into memory, resized if it is an image, and
        /// then uploaded straight away instead of waiting for submit.
        /// </summary>
        private async Task MobileUploadedFile(InputFileChangeEventArgs arg)
        {
            try
            {
                var file = arg.File;

                var maxFileSizeInBytes = _maxFileSizeInMB * 1024 * 1024;
                
                using (var memStream = new MemoryStream())
                {
                    // Case-insensitive check against the known image types; other files are copied
                    // as they are.
                    if (MimeTypeMapping.ImageContentTypes.Contains(file.ContentType, StringComparer.CurrentCultureIgnoreCase))
                    {
                        // Asks the browser for a copy in the same format that fits within 1920 by
                        // 1920 pixels.
                        var resizedFile = await file.RequestImageFileAsync(file.ContentType, 1920, 1920);

                        // Only make use of the resizedFile if it is smaller than the original.
                        if (resizedFile.Size < file.Size)                        
                        {
                            await resizedFile.OpenReadStream(maxFileSizeInBytes).CopyToAsync(memStream);
                        }
                        else
                        {
                            await file.OpenReadStream(maxFileSizeInBytes).CopyToAsync(memStream);
                        }
                    }
                    else
                    {
                        await file.OpenReadStream(maxFileSizeInBytes).CopyToAsync(memStream);
                    }

                    // Awaited inside the using block, so the stream is disposed only after the
                    // upload has finished.
                    await ProcessCapturedImageFile(memStream, file.ContentType);
                }
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex);
                // GetAllMessages is used here, where the other handlers store only ex.Message.
                _errorMessage = ex.GetAllMessages();
            }
        }
    }
}
