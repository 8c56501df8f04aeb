/*
 * A Blazor form for adding a note to a site mark, with an optional photo and a chosen mark type.
 * The render tree builds an EditForm over _noteModel, and its Save button submits to
 * HandleValidSubmit. The mark-type buttons set _selectedMarkType, and the file input hands a
 * picked or captured image to MobileUploadedFile. Both image paths end in
 * ProcessCapturedImageFile, which posts the bytes as multipart form data to the note stream API
 * and appends a FileAttachment built from the JSON reply to _noteModel. On a valid submit the
 * note, mark type and title go to the parent through OnSubmit, and each handler logs its own
 * exceptions and shows the message in an alert under the form.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Options;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.SplitButtons;
using System.Linq.Expressions;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.Mark.Model;
using B3.Common.Logging;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Commands.UICommands;
using NS.Core.Configuration;
using static System.Net.Mime.MediaTypeNames;
using B3.Common.OtherExtensions;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Domain.Services.ImageProcessing;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using B3.Data.Core.Dictionaries;

namespace NS.UI.Components;

public class AddImageNoteFormForMark : ComponentBase, IAsyncDisposable
{
    [Parameter]
    public string ImageRelativeFilePath { get; set; }
    /// <summary>
    /// Receives the note with every attachment uploaded so far, the selected mark type, and the
    /// title typed for a new mark, which stays null when no title box was shown.
    /// </summary>
    [Parameter]
    public EventCallback<(Note Note, MarkTypes MarkType, string MarkLabel)> OnSubmit { get; set; }
    [EditorRequired]
    [Parameter] public SiteMark SiteMark { get; set; }
    [Parameter] public EventCallback OnCancelled { get; set; }

    [Inject]
    private IOptionsSnapshot<NS.Core.Configuration.NoteClientAppConfiguration> NoteClientAppConfigurationSnapshot { get; set; }

    [Inject]
    private INotableThingUICommands NotableThingCommands { get; set; }

    [Inject]
    private INoteStreamUICommands NoteStreamCommands { get; set; }

    [Inject]
    private B3.Common.SessionState.IUserSessionState UserSessionState { get; set; }

    [Inject]
    private SfDialogService DialogService { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private IErrorLogger ErrorLogger { get; set; }

    /// <summary>
    /// The byte limit is derived in MobileUploadedFile: 19 × 1024 × 1024 = 19,922,944 bytes is the
    /// largest file stream it will open.
    /// </summary>
    private int _maxFileSizeInMB = 19;
    private Note _noteModel = new Note();
    /// <summary>
    /// HandleValidSubmit decodes and uploads this as a data URL only when it is non-empty.
    /// </summary>
    private string imgUrl;
    private EditContext _editContext;

    private string _errorMessage;

    private MarkTypes _selectedMarkType = MarkTypes.InfoMark;

    public Guid ComponentID { get; private set; }

    private bool _isLandscapeOrientation = true;

    /// <summary>
    /// Set in OnInitialized and read by BuildFormContent to decide whether the title box is
    /// rendered.
    /// </summary>
    private bool _firstNote = false;
    private string _markTitle = null;

    protected override void OnInitialized()
    {
        try
        {
            _errorMessage = null;
            ComponentID = Guid.NewGuid();
            _noteModel.DateCreated = DateTime.UtcNow;
            _noteModel.CreatedBy = "test";
            _noteModel.NoteType = "General";
            // EditForm validates _noteModel through this context and calls OnValidSubmit only when
            // validation passes.
            _editContext = new EditContext(_noteModel);
            _editContext.SetFieldCssClassProvider(new B3.UI.Components.Basic.InputComponents.MyFieldCssClassProvider());

            _editContext.OnFieldChanged += (x,y) =>
            {
                
            };

            //For site mark, check is first record
            if (!string.IsNullOrEmpty(SiteMark.MarkFriendlyID))
            {
                // An existing mark preselects its current type and shows no title box, while a new
                // mark keeps the InfoMark default and gets the title box.
                _selectedMarkType = SiteMark.Type;
            }
            else
            {
                _firstNote = true;
            }

        }
        catch (Exception ex)
        {
            // A null SiteMark lands here, because reading MarkFriendlyID throws, and the message
            // then shows in the alert.
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex);
        }
    }

    /// <summary>
    /// Only the button matching _selectedMarkType gets the highlight colour, and the others get an
    /// empty style, so exactly one of the four buttons is highlighted after each render.
    /// </summary>
    private string GetButtonStyle(MarkTypes buttonType)
    {
        // Return the style for the selected button
        if (_selectedMarkType != buttonType)
            return "";

        return "background-color: #C2CFE0;";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        try
        {
            // Only on the first render the error is cleared and StateHasChanged queues one more
            // render.
            if (firstRender)
            {
                _errorMessage = null;
                StateHasChanged();
            }
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex);
        }
    }

    public async Task SaveFile(string fileName, byte[] data)
    {
        try
        {
            _errorMessage = null;
            // Calls a JavaScript function named saveFile that must exist on the page, and a call
            // that fails in the browser surfaces here as an exception and ends in the catch.
            await JSRuntime.InvokeVoidAsync("saveFile", fileName, data);
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex);
        }
    }


    protected async Task HandleValidSubmit(EditContext context)
    {
        try
        {
            _errorMessage = null;
            // Gives the note a list even when no photo was uploaded, so the note passed on through
            // OnSubmit carries a list.
            if (_noteModel.FileAttachments.IsNullOrEmpty())
            {
                _noteModel.FileAttachments = new List<FileAttachment>();
            }

            if (!string.IsNullOrEmpty(imgUrl))
            {
                // Keeps what follows the first comma of the data URL, so
                // "data:image/png;base64,XYZW" becomes "XYZW". With no comma IndexOf gives -1, the
                // start is 0 and the whole string is decoded.
                string trimmed = imgUrl[(imgUrl.IndexOf(',') + 1)..];
                    
                byte[] imgData = Convert.FromBase64String(trimmed);
                MemoryStream memStream = new MemoryStream(imgData);


                await ProcessCapturedImageFile(memStream, "image/png");
            }
            await Task.Delay(1000);

            // ProcessCapturedImageFile catches its own exceptions, so a failed upload does not
            // stop this call, and the note is still passed on with the error message set.
            await OnSubmit.InvokeAsync((_noteModel, _selectedMarkType, _markTitle));
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex);
        }
    }

    private async Task ProcessCapturedImageFile(MemoryStream memStream, string contentType)
    {
        try
        {
            _errorMessage = null;
            // The name is the UTC time on a 24-hour clock, down to the millisecond.
            string generatedFileName = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
            // The timestamp is 17 digits (4+2+2+2+2+2+3) before the suffix, so two calls in the
            // same millisecond get the same name.
            generatedFileName += ".png";

            using (var client = new HttpClient())
            {
                using (var content = new MultipartFormDataContent())
                {

                    // The streams handed in are filled by CopyToAsync and sit at their end.
                    // StreamContent sends from, and sizes the file by, the position the stream has
                    // when it is made, so the rewind comes first.
                    memStream.Position = 0;
                    var fileContent = new StreamContent(memStream);
                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    // The part is added under the form field name "file", with the generated name
                    // as its file name.
                    content.Add(fileContent, "file", generatedFileName);

                    // ImageRelativeFilePath is appended as it is, so any slashes in it become
                    // further route segments after AddingThumbnail.
                    var uriNoteFile = NoteClientAppConfigurationSnapshot.Value.NoteStreamAPIURL.EnsureNoLastSlash() + "/NoteFile/AddingThumbnail/" + ImageRelativeFilePath;
                    var contentResponse = await client.PostAsync(uriNoteFile, content);

                    // The body is read and parsed before the status check, so the text under an
                    // "error" key can go into the exception message.
                    var deserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(await contentResponse.Content.ReadAsStringAsync());

                    // A failed post is recognised by its status or by an "error" key in the JSON
                    // body. A body that is not a JSON object makes DeserializeObject throw, which
                    // lands in the catch below.
                    if (!contentResponse.IsSuccessStatusCode || deserialized.ContainsKey("error"))
                    {
                        throw new Exception("An error occurred posting content to " + uriNoteFile + ".  Error: " + deserialized.GetSafeStringValue("error"));
                    }

                    // MobileUploadedFile reaches this method before any submit, when the note may
                    // still have no list.
                    if (_noteModel.FileAttachments.IsNullOrEmpty())
                    {
                        _noteModel.FileAttachments = new List<FileAttachment>();
                    }

                    // Each successful upload appends one attachment, so several uploads before
                    // Save give several attachments. Both relative paths are
                    // ImageRelativeFilePath, while the names and absolute URLs come from the
                    // reply's FileName, FileLocatedAtURL, ThumbnailFileName and
                    // ThumbnailLocatedAtURL keys.
                    _noteModel.FileAttachments.Add
                    (
                        new FileAttachment()
                        {
                            FileName = deserialized.GetSafeStringValue("FileName"),
                            ContentType = contentType,
                            RelativeFilePath = ImageRelativeFilePath,
                            AbsoluteFileURL = deserialized.GetSafeStringValue("FileLocatedAtURL"),
                            ThumbnailFileName = deserialized.GetSafeStringValue("ThumbnailFileName"),
                            ThumbnailRelativeFilePath = ImageRelativeFilePath,
                            ThumbnailAbsoluteFileURL = deserialized.GetSafeStringValue("ThumbnailLocatedAtURL")
                        }
                    );
                }
            }

        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex);
        }
    }

    public ValueTask DisposeAsync()
    {
        // The component holds nothing that needs releasing, so disposal only clears the message.
        _errorMessage = null;
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Runs when the InputFile selection changes. It copies the chosen file into memory, using a
    /// browser-resized copy when that is smaller, then uploads it.
    /// </summary>
    async Task MobileUploadedFile(InputFileChangeEventArgs arg)
    {
        try
        {
            _errorMessage = null;
            var file = arg.File;

            var maxFileSizeInBytes = _maxFileSizeInMB * 1024 * 1024;

            using (MemoryStream memStream = new MemoryStream())
            {
                // The match ignores case, so "IMAGE/JPEG" counts as an image type if the list
                // holds "image/jpeg".
                if (MimeTypeMapping.ImageContentTypes.Contains(file.ContentType, StringComparer.CurrentCultureIgnoreCase))
                {
                    //Client side resize
                    var returnedFile =
                        await file
                            .RequestImageFileAsync(file.ContentType, 1920, 1920);
                    // RequestImageFileAsync asks the browser to scale the image to fit within
                    // 1920×1920 while keeping its aspect ratio, and the smaller result wins. A 6
                    // MB original resized to 900 KB sends the resized copy, while a small image
                    // that does not shrink sends the original bytes.
                    if (returnedFile.Size >= file.Size)
                    {
                        // OpenReadStream throws once a file exceeds the 19,922,944-byte limit,
                        // which ends in the catch below.
                        await file
                        .OpenReadStream(maxFileSizeInBytes)
                        .CopyToAsync(memStream);
                    }
                    else
                    {
                        await returnedFile
                            .OpenReadStream(maxFileSizeInBytes)
                            .CopyToAsync(memStream);
                    }
                }
                else
                {
                    // Non-image files are copied unchanged and go through the same upload as
                    // photos.
                    await file
                        .OpenReadStream(maxFileSizeInBytes)
                .CopyToAsync(memStream);
                }

                // The stream stays open here because the using block closes only after this await,
                // and ProcessCapturedImageFile rewinds it before sending.
                await ProcessCapturedImageFile(memStream, file.ContentType);


            }
        }
        catch (Exception ex)
        {
            ErrorLogger.AddToErrorLog(ex);
            // Only reading and resizing errors reach this catch, since upload errors are handled
            // inside ProcessCapturedImageFile. The message shown is built by GetAllMessages
            // instead of ex.Message.
            _errorMessage = ex.GetAllMessages();
        }
    }

    /// <summary>
    /// Each of the four selectors clears the error and sets the type, and the re-render after the
    /// click moves the highlight through GetButtonStyle.
    /// </summary>
    private void RedXSelected()
    {
        _errorMessage = null;
        _selectedMarkType = MarkTypes.RedX;

    }

    private void GreenCheckSelected()
    {
        _errorMessage = null;
        _selectedMarkType = MarkTypes.GreenCheckMark;

    }

    private void InfoIconSelected()
    {
        _errorMessage = null;
        _selectedMarkType = MarkTypes.InfoMark;


    }

    private void QuestionMarkSelected()
    {
        _errorMessage = null;
        _selectedMarkType = MarkTypes.QuestionMark;

    }

    /// <summary>
    /// Sequence numbers are literals fixed per source position, which Blazor's diffing depends on,
    /// and 101–103 are simply skipped when there is no error.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        builder.OpenComponent<EditForm>(2);
        builder.AddComponentParameter(3, "EditContext", _editContext);
        builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        // The form body is built by BuildFormContent into the EditForm's child-content builder,
        // and the EditContext argument passed to the fragment is not used.
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
        builder.CloseComponent();

        // The alert sits outside the EditForm but inside the container, so it shows below the Save
        // and Cancel buttons.
        if (!string.IsNullOrEmpty(_errorMessage))
        {
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "alert alert-danger");
            builder.AddContent(103, _errorMessage);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// These sequence numbers belong to the EditForm's child content, a separate render fragment
    /// from BuildRenderTree's.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class");

        // Title, only for a new mark
        builder.OpenElement(8, "div");
        // The title box appears only for a mark without a friendly ID, and for an existing mark
        // _markTitle stays null.
        if (_firstNote)
        {
            builder.OpenComponent<SfTextBox>(9);
            builder.AddComponentParameter(10, "ID", "Title");
            builder.AddComponentParameter(11, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Always);
            builder.AddComponentParameter(12, "ValidateOnInput", false);
            builder.AddComponentParameter(13, "Placeholder", "Title");
            builder.AddComponentParameter(14, "Value", _markTitle);
            // Value, ValueChanged and ValueExpression together give the text box a two-way binding
            // to _markTitle.
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _markTitle = value));
            builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<string>>)(() => _markTitle));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // Note content
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "mt-1");
        builder.OpenComponent<SfTextBox>(20);
        builder.AddComponentParameter(21, "ID", "Content");
        builder.AddComponentParameter(22, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Always);
        builder.AddComponentParameter(23, "Placeholder", "The Note");
        builder.AddComponentParameter(24, "Multiline", true);
        // The rows value is passed through as a raw HTML attribute, giving a three-line text area.
        builder.AddComponentParameter(25, "HtmlAttributes", new Dictionary<string, object>() { { "rows", "3" } });
        builder.AddComponentParameter(26, "ShowClearButton", true);
        builder.AddComponentParameter(27, "Value", _noteModel.Content);
        builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _noteModel.Content = value));
        builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => _noteModel.Content));
        builder.CloseComponent();
        builder.CloseElement();

        // Mark type buttons
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "mt-2");
        builder.AddMarkupContent(33, "<label>Mark Label</label>");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "btn-toolbar");
        builder.AddAttribute(36, "role", "toolbar");
        builder.AddAttribute(37, "aria-label", "ToolButtons");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "btn-group me-2");
        builder.AddAttribute(40, "role", "group");
        builder.AddAttribute(41, "aria-label", "Icon Buttons");

        builder.OpenElement(42, "button");
        // A button type keeps these clicks from submitting the EditForm, since only the Save
        // button is a submit.
        builder.AddAttribute(43, "type", "button");
        builder.AddAttribute(44, "class", "btn btn-outline-secondary btn-icon");
        builder.AddAttribute(45, "style", GetButtonStyle(MarkTypes.GreenCheckMark));
        builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GreenCheckSelected));
        builder.AddMarkupContent(47, "<img src=\"GreenCheck-30.png\" id=\"img_greencheck\" width=\"30\" height=\"30\">");
        builder.CloseElement();

        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "type", "button");
        builder.AddAttribute(51, "class", "btn btn-outline-secondary btn-icon");
        builder.AddAttribute(52, "style", GetButtonStyle(MarkTypes.RedX));
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RedXSelected));
        builder.AddMarkupContent(54, "<img src=\"CircleRedX-30.png\" id=\"img_redx\" width=\"30\" height=\"30\">");
        builder.CloseElement();

        builder.OpenElement(56, "button");
        builder.AddAttribute(57, "type", "button");
        builder.AddAttribute(58, "class", "btn btn-outline-secondary btn-icon");
        builder.AddAttribute(59, "style", GetButtonStyle(MarkTypes.InfoMark));
        builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InfoIconSelected));
        builder.AddMarkupContent(61, "<img src=\"InfoIcon-30.png\" id=\"img_info\" width=\"30\" height=\"30\">");
        builder.CloseElement();

        builder.OpenElement(63, "button");
        builder.AddAttribute(64, "type", "button");
        builder.AddAttribute(65, "class", "btn btn-outline-secondary btn-icon");
        builder.AddAttribute(66, "style", GetButtonStyle(MarkTypes.QuestionMark));
        builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, QuestionMarkSelected));
        builder.AddMarkupContent(68, "<img src=\"QuestionMark-30.png\" id=\"img_question\" width=\"30\" height=\"30\">");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Photo upload
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "mt-3");
        builder.AddMarkupContent(72, "<div><label>Upload a photo</label></div>");
        builder.OpenElement(73, "div");
        builder.OpenComponent<InputFile>(74);
        builder.AddComponentParameter(75, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, MobileUploadedFile));
        // The HTML capture attribute with "environment" asks mobile browsers to open the rear
        // camera for the photo.
        builder.AddComponentParameter(76, "AdditionalAttributes", new Dictionary<string, object>() { { "capture", "environment" } });
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Cancel and save buttons
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "d-flex justify-content-between mt-4");
        builder.OpenElement(80, "div");
        builder.OpenElement(81, "button");
        builder.AddAttribute(82, "type", "button");
        builder.AddAttribute(83, "class", "btn btn-cancel");
        // Cancel only raises OnCancelled and leaves the note and any already uploaded attachments
        // untouched.
        builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCancelled.InvokeAsync()));
        builder.AddContent(85, "Cancel");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "id", "save-note-btn-container");
        builder.OpenComponent<SfProgressButton>(89);
        builder.AddComponentParameter(90, "Content", "Save Note");
        builder.AddComponentParameter(91, "EnableProgress", true);
        builder.AddComponentParameter(92, "CssClass", "btn btn-primary");
        builder.AddComponentParameter(93, "IsPrimary", true);
        // The submit type makes this button submit the EditForm, so a valid form runs
        // HandleValidSubmit.
        builder.AddComponentParameter(94, "HtmlAttributes", new Dictionary<string, object>() { ["type"] = "submit" });
        builder.AddAttribute(95, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            // While the button shows progress, its spinner is centred and no animation effect is
            // applied.
            buttonBuilder.OpenComponent<ProgressButtonSpinSettings>(96);
            buttonBuilder.AddComponentParameter(97, "Position", Syncfusion.Blazor.SplitButtons.SpinPosition.Center);
            buttonBuilder.CloseComponent();
            buttonBuilder.OpenComponent<ProgressButtonAnimationSettings>(99);
            buttonBuilder.AddComponentParameter(100, "Effect", Syncfusion.Blazor.SplitButtons.AnimationEffect.None);
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }


}
