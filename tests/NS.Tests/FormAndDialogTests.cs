/*
 * Renders the note forms and the mark and share dialogs with bUnit against the shared API host,
 * then checks what each component hands back and what the API stored or served. The three image
 * note forms share one helper that types content, picks a file, submits and then waits, because
 * the upload finishes on its own after the file is picked. The dialog tests drive the UI through
 * its buttons and read the results back through API query services or the dialog's close callback.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.Components;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Queries.APIQueries;
using Syncfusion.Blazor.Popups;
using ShareMarkDialog = GALVETIX.UI.Components.ShareMarkDialog;

namespace NS.Tests;

[Collection(nameof(ApiHost))]
public class FormAndDialogTests(ApiHost api) : ComponentTestContext(api)
{
    /// <summary>
    /// Types the note, picks a PNG, saves, and checks the API serves both URLs. bUnit's picked file
    /// has no browser behind it to resize an image, so it is picked as image/x-png, a type the forms upload as is.
    /// </summary>
    async Task AssertSavedWithServedPhoto<T>(IRenderedComponent<T> cut, Func<Note> submitted, byte[] photo = null) where T : class, Microsoft.AspNetCore.Components.IComponent
    {
        cut.Find("textarea#Content").Input("Pump is leaking");
        // When no bytes are passed, the default from Png() is used, so only the mark test supplies
        // its own photo.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(photo ?? Png(), "photo.png", contentType: "image/x-png"));
        // Submitting does not wait for the upload, so the attachment may still be missing right
        // after this returns.
        await cut.Find("form").SubmitAsync();
        // The upload started when the file was picked; it fills the note's list when it ends.
        cut.WaitForAssertion(() => Assert.Single(submitted().FileAttachments), TimeSpan.FromSeconds(10));

        var note = submitted();
        Assert.Equal("Pump is leaking", note.Content);
        var attachment = note.FileAttachments.Single();
        using var http = new HttpClient();
        // The file was picked as image/x-png but must come back as image/png, both for the full
        // file and for its thumbnail.
        Assert.Equal("image/png", (await http.GetAsync(attachment.AbsoluteFileURL)).Content.Headers.ContentType!.MediaType);
        Assert.Equal("image/png", (await http.GetAsync(attachment.ThumbnailAbsoluteFileURL)).Content.Headers.ContentType!.MediaType);
    }

    [Fact]
    public async Task TheThingFormHandsBackANoteWithItsPhoto()
    {
        // The lambda passed to the helper reads this local on each call, so it sees the note that
        // OnSubmit assigns later.
        Note submitted = null;
        var cut = Render<AddImageNoteFormForThing>(p => p.Add(x => x.ImageRelativeFilePath, "demo/things").Add(x => x.OnSubmit, n => submitted = n));
        await AssertSavedWithServedPhoto(cut, () => submitted);
    }

    [Fact]
    public async Task TheRecordFormHandsBackANoteWithItsPhoto()
    {
        Note submitted = null;
        var cut = Render<AddImageNoteFormForRecord>(p => p.Add(x => x.ImageRelativeFilePath, "demo/records").Add(x => x.OnSubmit, n => submitted = n));
        await AssertSavedWithServedPhoto(cut, () => submitted);
    }

    [Fact]
    public async Task TheMarkFormHandsBackANoteWithItsPhotoTypeAndTitle()
    {
        (Note Note, MarkTypes MarkType, string MarkLabel) submitted = default;
        // The mark's starting title "New" is replaced by the text typed into the Title input
        // below.
        var cut = Render<AddImageNoteFormForMark>(p => p.Add(x => x.ImageRelativeFilePath, "demo/marks")
            .Add(x => x.SiteMark, new SiteMark { Title = "New" }).Add(x => x.OnSubmit, s => submitted = s));
        cut.Find("input#Title").Input("Loose rail");
        // The click goes to the parent of the #img_question element; the assert at the end expects
        // it to pick QuestionMark as the mark type.
        cut.Find("#img_question").ParentElement!.Click();
        // A photo smaller than the form's multipart headers.
        await AssertSavedWithServedPhoto(cut, () => submitted.Note, Png(1, 1));
        Assert.Equal((MarkTypes.QuestionMark, "Loose rail"), (submitted.MarkType, submitted.MarkLabel));
    }

    [Fact]
    public async Task AnUploadTheAPIRefusesShowsTheError()
    {
        // About 2,800 characters of text labelled as a PNG, so the forms pass it on unchanged and
        // the API rejects it.
        var notAnImage = InputFileContent.CreateFromText(string.Concat(Enumerable.Repeat("not a picture ", 200)), "photo.png", contentType: "image/x-png");
        var forms = new IRenderedComponent<Microsoft.AspNetCore.Components.IComponent>[]
        {
            Render<AddImageNoteFormForThing>(p => p.Add(x => x.ImageRelativeFilePath, "demo/things")),
            Render<AddImageNoteFormForRecord>(p => p.Add(x => x.ImageRelativeFilePath, "demo/records")),
            Render<AddImageNoteFormForMark>(p => p.Add(x => x.ImageRelativeFilePath, "demo/marks").Add(x => x.SiteMark, new SiteMark { MarkFriendlyID = "Yard-1x1", Type = MarkTypes.RedX }))
        };
        // No submit happens here; picking the file alone starts the upload, and each form must
        // show the API's error in its own .alert-danger.
        foreach (var form in forms)
        {
            form.FindComponent<InputFile>().UploadFiles(notAnImage);
            form.WaitForAssertion(() => Assert.Contains("could not be read as an image", form.Find(".alert-danger").TextContent), TimeSpan.FromSeconds(10));
        }
    }

    [Fact]
    public async Task ANewMarkAndItsNoteStreamAreCreated()
    {
        MarkViewModel closedWith = null;
        var thingID = Guid.NewGuid();
        var cut = Render<AddNewMarkDialog>(p => p.Add(x => x.TenantCode, Tenant).Add(x => x.OnDialogClose, m => closedWith = m));
        // OpenDialog runs through InvokeAsync so that it executes on the renderer's dispatcher.
        await cut.InvokeAsync(() => cut.Instance.OpenDialog(thingID, "north yard", new MarkCoordinates(10, 10, 20, 30)));

        cut.Find("input#Title").Input("Loose rail");
        cut.Find("#img_question").ParentElement!.Click();
        await cut.FindAll("button").Single(b => b.TextContent == "Save New Mark").ClickAsync(new());
        cut.WaitForAssertion(() => Assert.NotNull(closedWith), TimeSpan.FromSeconds(10));

        // The expected friendly ID is built from the place name "north yard" and the coordinates
        // given when the dialog was opened.
        Assert.Equal(("Loose rail", "NorthYard-15x20"), (closedWith.Title, closedWith.MarkFriendlyID));
        // Assert.Single also proves that saving created exactly one mark for this new thing.
        var siteMark = Assert.Single(await Get<ISiteMarkAPIQueries>().GetSiteMarksForNotableThing(Tenant, thingID));
        Assert.Equal((closedWith._id, MarkTypes.QuestionMark), (siteMark._id, siteMark.Type));
        // The note stream is looked up by the mark's own _id.
        Assert.True(await Get<INoteStreamAPIQueries>().Exists(Tenant, closedWith._id));
        // No .sf-dialog is left in the markup once the save has closed the dialog.
        Assert.Empty(cut.FindAll(".sf-dialog"));
    }

    [Theory]
    [InlineData(typeof(ShareNotableThingDialog))]
    [InlineData(typeof(ShareMarkDialog))]
    public async Task ShareDialogsCheckTheAddressAndShare(Type dialog)
    {
        var closed = false;
        // Alerts from the share dialogs render inside this separate provider, so the later alert
        // checks query it and not cut.
        var alerts = Render<SfDialogProvider>();
        // DynamicComponent lets one test drive both dialog types; the parameter names in the
        // dictionary must exist on both of them.
        var cut = Render<Microsoft.AspNetCore.Components.DynamicComponent>(p => p.Add(x => x.Type, dialog).Add(x => x.Parameters, new Dictionary<string, object>
        {
            ["IsVisible"] = true, ["TenantCode"] = Tenant, ["Title"] = "North Yard", ["ShareLinkURI"] = "http://127.0.0.1/app/demo",
            ["OnDialogClose"] = Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => closed = true)
        }));
        // Typing into the combobox and pressing Enter is what commits an entry for validation.
        void Enter(string text)
        {
            cut.Find("input[role=combobox]").Input(text);
            cut.Find("input[role=combobox]").KeyDown("Enter");
        }
        // The button is found again on each call because the dialog re-renders after every entry.
        var share = () => cut.FindAll("button").Single(b => b.TextContent == "Share");

        Enter("not an address");
        Assert.Equal("Email or phone could not be validated", cut.Find(".alert-warning").TextContent);
        Assert.True(share().HasAttribute("disabled"));

        Enter("ann@example.com");
        Assert.False(share().HasAttribute("disabled"));
        // The click is not awaited yet because sharing does not finish until the alert's OK button
        // has been pressed.
        var sharing = share().ClickAsync(new());
        alerts.WaitForAssertion(() => Assert.Equal("'ann@example.com' will be notified via email", alerts.Find(".sf-alert-content").TextContent), TimeSpan.FromSeconds(10));
        await alerts.Find(".sf-alert-ok").ClickAsync(new());
        // Once the alert is dismissed, the share completes and OnDialogClose fires.
        await sharing;
        Assert.True(closed);
    }
}
