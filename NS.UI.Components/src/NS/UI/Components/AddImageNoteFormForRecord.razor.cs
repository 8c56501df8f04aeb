/*
 * Builds a note entry form in code, with a text box, a photo picker and Cancel and Save buttons,
 * for a note that can carry uploaded image attachments. Picking a file runs MobileUploadedFile,
 * which reads the file into memory and passes it to ProcessCapturedImageFile. That method posts
 * the bytes as multipart form data to the note stream API under ImageRelativeFilePath and appends
 * a FileAttachment, built from the JSON reply, to the shared _noteModel. A valid submit hands that
 * same model to OnSubmit. Each handler catches its own exceptions, logs them and stores the text
 * in _errorMessage, which the render tree shows as an alert under the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using B3.Common;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using B3.Common.SessionState;
using BlazorCurrentDevice;
using KristofferStrube.Blazor.FileSystemAccess;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using NS.Core.Configuration;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Domain.Services.ImageProcessing;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Commands.UICommands;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
using B3.Data.Core.Dictionaries;


namespace NS.UI.Components;

public class AddImageNoteFormForRecord : ComponentBase, IAsyncDisposable
{

    #region Attributes

    [Inject] private IOptionsSnapshot<NoteClientAppConfiguration> NoteClientAppConfigurationSnapshot { get; set; }

    [Inject] private IBlazorCurrentDeviceService BlazorCurrentDeviceService { get; set; }

    [Inject] private INotableThingUICommands NotableThingCommands { get; set; }
    [Inject] private INoteStreamUICommands NoteStreamCommands { get; set; }

    [Inject] private IUserSessionState UserSessionState { get; set; }

    [Inject] SfDialogService DialogService { get; set; }

    [Inject] private IFileSystemAccessService FileSystemAccessService { get; set; }

    [Inject] IJSRuntime JSRuntime { get; set; }

    [Inject] private IEventLogger EventLogger { get; set; }

    private string imgUrl;
    /// <summary>
    /// Upload limit in megabytes; MobileUploadedFile turns it into bytes for OpenReadStream.
    /// </summary>
    private int _maxFileSizeInMB = 8;
    private Microsoft.AspNetCore.Components.Forms.EditContext _editContext;

    /// <summary>
    /// The one model instance that the edit context, the text box binding and every upload write
    /// into, and that OnSubmit receives.
    /// </summary>
    private Note _noteModel = new Note();

    private string _errorMessage;

    private bool _hideIconCaptions;

    [Parameter] public string? ImageRelativeFilePath { get; set; }

    [Parameter] public EventCallback<Note> OnSubmit { get; set; }

    [Parameter] public EventCallback OnCancelled { get; set; }

    /// <summary>
    /// Given a fresh Guid in OnInitialized, so each instance of the component has its own value.
    /// </summary>
    public Guid ComponentID { get; private set; }

    private bool _isLandscapeOrientation = true;



    #endregion

    #region Methods

    protected override void OnInitialized()
    {
        try
        {
            _errorMessage = null;
            ComponentID = Guid.NewGuid();

            // Defaults are set before the EditContext is built, so the form starts from a model
            // that already has creation time, author and type.
            _noteModel.DateCreated = DateTime.UtcNow;
            _noteModel.CreatedBy = "test";
            _noteModel.NoteType = "General";

            // The EditForm is given this context instead of a Model, so validation and
            // OnValidSubmit work against _noteModel.
            _editContext = new Microsoft.AspNetCore.Components.Forms.EditContext(_noteModel);
            _editContext.SetFieldCssClassProvider(new B3.UI.Components.Basic.InputComponents.MyFieldCssClassProvider());
            _editContext.OnFieldChanged += (x, y) =>
                {
                };


        }
        catch (Exception e)
        {
            _errorMessage = e.Message;
            EventLogger.AddToErrorLog(e);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        try
        {
            // On the first render the device is not queried; StateHasChanged forces a second
            // render, and that pass and each later one read the orientation.
            if (firstRender)
            {
                _errorMessage = null;
                StateHasChanged();
            }
            else
            {
                // Captions are hidden only when the device is both portrait and mobile; Mobile()
                // is asked only when Portrait() is true. No StateHasChanged follows, so a change
                // shows on the next render.
                var hideIconCaptions = await BlazorCurrentDeviceService.Portrait();
                if (hideIconCaptions)
                {
                    hideIconCaptions = await BlazorCurrentDeviceService.Mobile();
                }

                _hideIconCaptions = hideIconCaptions;
            }
        }
        catch (Exception e)
        {
            _errorMessage = e.Message;
            EventLogger.AddToErrorLog(e);
        }
    }

    /// <summary>
    /// Hands the name and bytes to a page script function called "saveFile", which must exist in
    /// the browser; a missing function or script error ends up in _errorMessage.
    /// </summary>
    public async Task SaveFile(string fileName, byte[] data)
    {
        try
        {
            await JSRuntime.InvokeVoidAsync(
                "saveFile", fileName, data);
        }
        catch (Exception e)
        {
            _errorMessage = e.Message;
            EventLogger.AddToErrorLog(e);
        }
    }

    protected async Task HandleValidSubmit(EditContext context)
    {
        try
        {
            // An empty list is replaced as well as a null one, so later adds always have a list to
            // write to.
            if (_noteModel.FileAttachments.IsNullOrEmpty())
            {
                _noteModel.FileAttachments = new List<FileAttachment>();
            }

            if (!string.IsNullOrEmpty(imgUrl))
            {
                // Keeps only the Base64 text after the first comma, so
                // "data:image/png;base64,AAAA" gives "AAAA". With no comma IndexOf gives -1, the
                // slice starts at 0 and the whole string is decoded.
                var data = imgUrl[(imgUrl.IndexOf(',') + 1)..];
                var imgData = Convert.FromBase64String(data);

                MemoryStream memStream = new MemoryStream(imgData);
                // Data taken from imgUrl is always labelled image/png, whatever the data URL
                // header says.
                await ProcessCapturedImageFile(memStream, "image/png");
            }

            // Runs even when an upload failed, because ProcessCapturedImageFile catches its own
            // errors; the note is then submitted without that attachment.
            await OnSubmit.InvokeAsync(_noteModel);
        }
        catch (Exception e)
        {
            _errorMessage = e.Message;
            EventLogger.AddToErrorLog(e);
        }
    }

    private async Task ProcessCapturedImageFile(MemoryStream memStream, string contentType)
    {
        try
        {
            // The name is the UTC time down to the millisecond, such as "20240101120000123.png".
            var fileName = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
            fileName = $"{fileName}.png";
            {

                using (var client = new HttpClient())
                using (var content = new MultipartFormDataContent())
                {
                    // The stream was just filled by CopyToAsync and sits at its end, and
                    // StreamContent sends from the position it has when it is made. Without this
                    // rewind the upload from the file picker would be empty.
                    memStream.Position = 0;
                    var fileContent = new StreamContent(memStream);
                    content.Add(fileContent, "file", fileName);
                    var urlPath = NoteClientAppConfigurationSnapshot.Value.NoteStreamAPIURL.EnsureNoLastSlash();
                    // The relative path becomes the last URL segment; a null ImageRelativeFilePath
                    // interpolates as empty, giving a URL ending in "AddingThumbnail/".
                    var url = $"{urlPath}/NoteFile/AddingThumbnail/{ImageRelativeFilePath}";
                    var response = await client.PostAsync(url, content);

                    var responseString = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON object; anything else makes Newtonsoft throw, and
                    // the catch below records it.
                    IDictionary<string, object> responseValues = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(responseString);

                    // A refused upload answers with an error status or an "error" key, and no file.
                    if (!response.IsSuccessStatusCode || responseValues.ContainsKey("error"))
                    {
                        // This throw is caught by the method's own catch, so no attachment is
                        // added and the caller carries on.
                        throw new Exception($"An error occurred posting content to {url}.  Error: {responseValues.GetSafeStringValue("error")}");
                    }


                    {

                        if (_noteModel.FileAttachments.IsNullOrEmpty())
                        {
                            _noteModel.FileAttachments = new List<FileAttachment>();
                        }

                        // The stored and thumbnail files share the same relative path; names and
                        // absolute URLs come from the reply keys FileName, FileLocatedAtURL,
                        // ThumbnailFileName and ThumbnailLocatedAtURL.
                        _noteModel.FileAttachments.Add(new FileAttachment()
                        {
                            FileName = responseValues.GetSafeStringValue("FileName"),
                            ContentType = contentType,
                            RelativeFilePath = ImageRelativeFilePath,
                            AbsoluteFileURL = responseValues.GetSafeStringValue("FileLocatedAtURL"),
                            ThumbnailFileName = responseValues.GetSafeStringValue("ThumbnailFileName"),
                            ThumbnailRelativeFilePath = ImageRelativeFilePath,
                            ThumbnailAbsoluteFileURL = responseValues.GetSafeStringValue("ThumbnailLocatedAtURL")
                        });
                    }
                }


            }
        }
        catch (Exception e)
        {
            _errorMessage = e.Message;
            EventLogger.AddToErrorLog(e);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Any error from disposing the file system service is dropped, so tearing down the
        // component does not throw.
        if (FileSystemAccessService != null)
        {
            try
            {
                _errorMessage = null;

                await FileSystemAccessService.DisposeAsync();
            }
            catch
            {
                // ignored
            }
        }
    }
    #endregion


    async Task MobileUploadedFile(InputFileChangeEventArgs arg)
    {
        try
        {
            var browserFile = arg.File;
            // 8 * 1024 * 1024 gives 8,388,608 bytes; OpenReadStream throws when the chosen file,
            // or its resized copy, is larger, and the catch shows that message.
            var maxFileSizeInBytes = _maxFileSizeInMB * 1024 * 1024;
            using (MemoryStream memStream = new MemoryStream())
            {
                // Only content types in the image list are resized, compared without regard to
                // case; any other file is read as it is.
                if (MimeTypeMapping.ImageContentTypes.Contains(browserFile.ContentType, StringComparer.CurrentCultureIgnoreCase))
                {

                    // The browser scales the image to fit within 1920 by 1920, keeping its aspect
                    // ratio. The copy is used only when it is smaller: a 5 MB photo that becomes
                    // 1.2 MB sends the copy, and a small image that grows keeps the original.
                    var resizedFile = await browserFile.RequestImageFileAsync(browserFile.ContentType, 1920, 1920);
                    if (resizedFile.Size < browserFile.Size)
                    {
                        await resizedFile.OpenReadStream(maxFileSizeInBytes).CopyToAsync(memStream);
                    }
                    else
                    {
                        await browserFile.OpenReadStream(maxFileSizeInBytes).CopyToAsync(memStream);
                    }
                }
                else
                {
                    await browserFile.OpenReadStream(maxFileSizeInBytes).CopyToAsync(memStream);
                }



                // Called inside the using block, so the stream stays open until the upload and
                // attachment step have finished.
                await ProcessCapturedImageFile(memStream, browserFile.ContentType);
            }
        }
        catch (Exception e)
        {
            EventLogger.AddToErrorLog(e);
            // Unlike the other handlers, this one stores the text from GetAllMessages, not
            // e.Message.
            _errorMessage = e.GetAllMessages();
        }
    }

    #region Layout

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are spread over three builder methods but never repeat: 0 to 5 and 54
        // to 56 here, 6 to 48 in BuildFormContent and 49 to 53 for the button settings. Blazor
        // diffs renders by these numbers, so new nodes need unused ones.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        builder.OpenComponent<EditForm>(2);
        builder.AddComponentParameter(3, "EditContext", _editContext);
        builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        // The fragment ignores the EditContext it is given and always renders BuildFormContent.
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        builder.CloseComponent();

        // The alert is drawn after the form, inside the container, only while an error text is
        // set.
        if (!string.IsNullOrEmpty(_errorMessage))
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "alert alert-danger");
            builder.AddContent(56, _errorMessage);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "mb-3 form-row row");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-5");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "mt-1");
        builder.OpenComponent<SfTextBox>(12);
        builder.AddComponentParameter(13, "ID", "Content");
        builder.AddComponentParameter(14, "FloatLabelType", FloatLabelType.Always);
        builder.AddComponentParameter(15, "Placeholder", "The Note");
        builder.AddComponentParameter(16, "Multiline", true);
        builder.AddComponentParameter(17, "HtmlAttributes", new Dictionary<string, object> { { "rows", "6" } });
        builder.AddComponentParameter(18, "ShowClearButton", true);
        builder.AddComponentParameter(19, "Value", _noteModel.Content);
        // ValueChanged writes typed text back into the model, and ValueExpression names Content as
        // the field for validation and CSS classes.
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _noteModel.Content = value));
        builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<string>>)(() => _noteModel.Content));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-7");
        builder.OpenElement(25, "label");
        builder.AddMarkupContent(26, "Upload a photo: ");
        builder.OpenComponent<InputFile>(27);
        builder.AddComponentParameter(28, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, MobileUploadedFile));
        // The capture="environment" attribute asks mobile browsers to offer the rear camera for
        // the picker.
        builder.AddComponentParameter(29, "AdditionalAttributes", new Dictionary<string, object> { { "capture", "environment" } });
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "d-flex justify-content-between");

        builder.OpenElement(33, "div");
        builder.OpenElement(34, "button");
        // Type "button" keeps Cancel from submitting the form; it only raises OnCancelled.
        builder.AddAttribute(35, "type", "button");
        builder.AddAttribute(36, "class", "btn btn-cancel");
        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnCancelled.InvokeAsync()));
        builder.AddContent(38, "Cancel");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "id", "save-note-btn-container");
        builder.OpenComponent<SfProgressButton>(42);
        builder.AddComponentParameter(43, "Content", "Save Note");
        builder.AddComponentParameter(44, "EnableProgress", true);
        builder.AddComponentParameter(45, "CssClass", "btn btn-primary");
        builder.AddComponentParameter(46, "IsPrimary", true);
        // The submit type makes this button post the EditForm, which validates and then calls
        // HandleValidSubmit.
        builder.AddComponentParameter(47, "HtmlAttributes", new Dictionary<string, object> { ["type"] = "submit" });
        builder.AddComponentParameter(48, "ChildContent", (RenderFragment)BuildProgressButtonSettings);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildProgressButtonSettings(RenderTreeBuilder builder)
    {
        // Puts the spinner in the button's centre while progress shows, with no animation effect.
        builder.OpenComponent<ProgressButtonSpinSettings>(49);
        builder.AddComponentParameter(50, "Position", SpinPosition.Center);
        builder.CloseComponent();

        builder.OpenComponent<ProgressButtonAnimationSettings>(52);
        builder.AddComponentParameter(53, "Effect", AnimationEffect.None);
        builder.CloseComponent();
    }

    #endregion
}
