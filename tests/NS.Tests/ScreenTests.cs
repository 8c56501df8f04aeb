/*
 * Renders screens and background pieces with bUnit against the shared API host, first seeding data
 * through command services taken from Get<>. The tests cover the notes and groups lists and their
 * navigation, the month-grouped timeline and its hide callbacks, the date filter, saving a
 * checklist, replaying queued offline commands and the tenant cookie. Some checks query the API
 * after the UI acts, and others use WaitForAssertion or Eventually because the components load and
 * send their data asynchronously.
 */
using B3.CQRS.Core.CQRS;
using Bunit;
using Microsoft.AspNetCore.Components;
using NS.API.Core.Model;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Model;
using NS.UI.Components;
using NS.UI.Components.SessionState;
using NS.UI.Components.UIBackgroundTasks;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.Commands.UICommands;
using NS.UI.DataAccess.Queries;
using NS.UI.DataAccess.Queries.APIQueries;
using Timeline = GALVETIX.UI.Components.NoteStreamTimelineUI;
using TimelineNote = GALVETIX.UI.Components.Model.NoteOnTimeline;

namespace NS.Tests;

[Collection(nameof(ApiHost))]
public class ScreenTests(ApiHost api) : ComponentTestContext(api)
{
    [Fact]
    public async Task MyNotesListsSitesAndAssetsInTheConfiguredZoneAndNavigates()
    {
        // A six-character random suffix keeps the friendly IDs distinct from those created by
        // other tests against the same host.
        var suffix = Guid.NewGuid().ToString("N")[..6];
        var site = new NoteThingViewModel { _id = Guid.NewGuid(), TenantCode = Tenant, FriendlyID = "yard-" + suffix, NotableThingType = NotableThingTypes.Site, OwnedBy = "admin" };
        var asset = new NoteThingViewModel { _id = Guid.NewGuid(), TenantCode = Tenant, FriendlyID = "pump-" + suffix, NotableThingType = NotableThingTypes.Asset, OwnedBy = "admin" };
        await Get<INotableThingUICommands>().Upsert(Tenant, site);
        await Get<INotableThingUICommands>().Upsert(Tenant, asset);
        // The update time is read back from the API rather than taken from the local objects,
        // since the server sets DateUpdated.
        var updated = (await Get<INotableThingAPIQueries>().GetByID(Tenant, site._id)).DateUpdated!.Value;
        // The list is expected to show its times in the Pacific/Honolulu zone, so the expected
        // text is converted the same way.
        var honolulu = TimeZoneInfo.ConvertTimeFromUtc(updated, TimeZoneInfo.FindSystemTimeZoneById("Pacific/Honolulu"));

        var cut = Render<MyNotes>(p => p.Add(x => x.TenantCode, Tenant));
        // The first .carpet list holds sites and the second holds assets; this wait covers the
        // asynchronous load before either is read.
        cut.WaitForAssertion(() => Assert.Contains(site.Title, cut.FindAll(".carpet")[0].TextContent));
        var sites = cut.FindAll(".carpet")[0];
        Assert.Contains(honolulu.ToString("ddd M/d/yy, h:mm tt"), sites.TextContent);
        Assert.Equal($"/app/{Tenant}/SimpleThing/{site._id}", sites.QuerySelectorAll("a").Single(a => a.TextContent.Contains(site.Title)).GetAttribute("href"));
        Assert.Contains(asset.Title, cut.FindAll(".carpet")[1].TextContent);
        Assert.DoesNotContain(asset.Title, sites.TextContent);

        var nav = Get<NavigationManager>();
        // This picks the first button whose trimmed text starts with the given words, so an icon
        // or extra text after the label does not matter.
        void Click(string text) => cut.FindAll("button").First(b => b.TextContent.Trim().StartsWith(text)).Click();
        Click("Add New Thing");
        Assert.Equal($"http://localhost/app/{Tenant}/AddNewNotableThing", nav.Uri);
        Click("Add New Group");
        Assert.Equal($"http://localhost/app/{Tenant}/AddGroup", nav.Uri);
        // An asset's row button goes to its tickets, addressed by friendly ID and not by _id.
        cut.FindAll("li").First(li => li.TextContent.Contains(asset.Title)).QuerySelector("button")!.Click();
        Assert.Equal($"http://localhost/app/{Tenant}/TicketsFor/{asset.FriendlyID}", nav.Uri);
        Click("Back");
        Assert.Equal("http://localhost/", nav.Uri);

        // An unknown tenant makes the load fail, and the API's 404 shows up in the error alert.
        var failing = Render<MyNotes>(p => p.Add(x => x.TenantCode, "no-such-tenant"));
        failing.WaitForAssertion(() => Assert.Contains("404", failing.Find(".alert-danger").TextContent));
    }

    [Fact]
    public async Task MyGroupsListsTheTenantsGroups()
    {
        // The friendly ID "night_shift" is expected to appear in the list as "Night Shift".
        await Get<IGroupCommands>().UpsertGroup(Tenant, new UpsertGroupRequest { _id = Guid.NewGuid(), FriendlyID = "night_shift", CreatedBy = "admin" });
        var cut = Render<MyGroups>(p => p.Add(x => x.TenantCode, Tenant));
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("li"), li => li.TextContent == "Night Shift"));
    }

    [Fact]
    public void TheTimelineGroupsByMonthCollapsesAndAsksBeforeHiding()
    {
        static TimelineNote At(int month, int day, string content) => new(new Note { ID = Guid.NewGuid(), Content = content, DateCreated = new DateTime(2025, month, day, 20, 0, 0, DateTimeKind.Utc) });
        // There are two January notes and two February notes; the first has two lines so that
        // collapsing can be checked.
        var notes = new[] { At(1, 5, "first line\nsecond line"), At(1, 9, "january again"), At(2, 1, "hidden"), At(2, 3, "february") };
        // A hidden note gets no card, which is why only 3 of the 4 notes are counted below.
        notes[2].IsHidden = true;
        // With its confirmation visible, this note renders the cancel and confirm buttons that are
        // clicked further down.
        notes[3].IsHideConfirmationVisible = true;
        var raised = new List<string>();

        // Notes are keyed by the first day of their month, so the two groups come out in
        // January-then-February order.
        var cut = Render<Timeline>(p => p
            .Add(x => x.GroupedNotes, notes.GroupBy(n => new DateTime(n.Note.DateCreated.Year, n.Note.DateCreated.Month, 1)).ToList())
            .Add(x => x.HideEventRequested, n => raised.Add("hide " + n.Note.Content))
            .Add(x => x.CancelHideEventRequested, n => raised.Add("cancel " + n.Note.Content))
            .Add(x => x.ConfirmHideEventRequested, n => raised.Add("confirm " + n.Note.Content)));

        var labels = cut.FindAll("[data-timeline-user-event-yearmonth]");
        // The text is split on spaces and newlines and joined again, so the markup's line breaks
        // do not affect the comparison.
        Assert.Equal(["2025 January", "2025 February"], labels.Select(l => string.Join(" ", l.TextContent.Split((char[])[' ', '\n'], StringSplitOptions.RemoveEmptyEntries))));
        Assert.Equal(3, cut.FindAll("[data-note-card]").Count);

        // Collapsing the first group cuts the two-line note down to its first line.
        cut.FindAll("[data-timeline-user-event-toggle-collapsed-state]")[0].Click();
        Assert.Equal("first line", cut.FindAll("[data-note-content]")[0].TextContent);

        cut.FindAll("[data-note-hide-btn]")[1].Click();
        cut.Find("[data-timeline-user-event-cancel-deletion-btn]").Click();
        cut.Find("[data-timeline-user-event-confirm-deletion-btn]").Click();
        // Each callback gets the note it was raised for, and the list records the three clicks in
        // the order they were made.
        Assert.Equal(["hide january again", "cancel february", "confirm february"], raised);
    }

    [Fact]
    public void TheDateFilterRaisesThePickedBounds()
    {
        DateTimeFilterNS.DateTimeFilterModelNS picked = null;
        var cut = Render<DateTimeFilterNS>(p => p.Add(x => x.OnDateFilterChanged, m => picked = m));
        // The inputs take datetime-local strings; the expected bounds are plain DateTimes with no
        // time zone kind.
        cut.Find("#From").Change("2025-01-02T03:04");
        cut.Find("#To").Change("2025-02-03T04:05");
        Assert.Equal((new DateTime(2025, 1, 2, 3, 4, 0), new DateTime(2025, 2, 3, 4, 5, 0)), (picked.MinValue, picked.MaxValue));
    }

    [Fact]
    public async Task TickingAChecklistItemSavesTheChecklist()
    {
        var checklist = new Checklist
        {
            _id = Guid.NewGuid(), ChecklistFriendlyID = "closing-check", TenantCode = Tenant, RelatedRecordID = Guid.NewGuid(), ForStartDate = DateTime.UtcNow,
            ChecklistItemsByGroup = new() { ["doors"] = [new ChecklistItem { ItemDescription = "Back door locked" }] }
        };
        await Get<IChecklistCommands>().Upsert(Tenant, checklist);

        var cut = Render<EditChecklist>(p => p.Add(x => x.TenantCode, Tenant).Add(x => x.TheChecklist, checklist));
        Assert.Equal("Doors", cut.Find("h6").TextContent);
        // The change runs on the dispatcher, and the saved checklist is then read back from the
        // query service and not from the local object.
        await cut.InvokeAsync(() => cut.Find("input[type=checkbox]").Change(true));

        var saved = Assert.Single(await Get<IChecklistQueries>().GetChecklistsForRecordID(Tenant, checklist.RelatedRecordID));
        Assert.True(saved.ChecklistItemsByGroup["doors"][0].IsChecked);
    }

    [Fact]
    public async Task QueuedOfflineWorkIsSentOnceOnline()
    {
        var commands = Get<INoteStreamUICommands>();
        var streamID = Guid.NewGuid();
        await commands.SendCreateNoteStreamForRecordCommand(Tenant, new CreateNoteStreamForRecord { AggregateID = streamID, TenantCode = Tenant, RelatedRecordID = streamID });
        // A stream only this browser has yet: the API refuses its note until the stream reaches it.
        var localStreamID = Guid.NewGuid();
        var createLocalStream = new CreateNoteStreamForRecord { AggregateID = localStreamID, TenantCode = Tenant, RelatedRecordID = localStreamID };
        // Sent only through the local dispatcher, so the API does not yet know this stream.
        await Get<IMessageDispatcher>().SendCommand(createLocalStream, Tenant);
        // While offline, the UI command service queues commands instead of sending them, as the
        // HasNotes check below confirms.
        Services.SetOnline(false);
        await commands.SendSaveNoteCommand(Tenant, new SaveNote { AggregateID = localStreamID, Note = new Note { ID = Guid.NewGuid(), NoteType = "General", Content = "refused at first", CreatedBy = "admin" } });
        await commands.SendSaveNoteCommand(Tenant, new SaveNote { AggregateID = streamID, Note = new Note { ID = Guid.NewGuid(), NoteType = "General", Content = "written offline", CreatedBy = "admin" } });
        Assert.False(await Get<INoteStreamAPIQueries>().HasNotes(Tenant, streamID));

        Services.SetOnline(true);
        // Rendering the handler starts sending the queued commands.
        Render<UIBackgroundTasksHandler>();
        // This gives the first send time to run, so the note for the local stream is refused
        // before that stream is created on the API.
        await Task.Delay(2000);
        await Get<INoteStreamAPICommands>().SendCreateNoteStreamForRecordCommand(Tenant, createLocalStream);
        // Eventually keeps polling until the queued note reaches the API.
        await Eventually(() => Get<INoteStreamAPIQueries>().HasNotes(Tenant, streamID));
        // The note that was refused at first has arrived too, so it stayed queued and was sent
        // again once its stream existed.
        Assert.True(await Get<INoteStreamAPIQueries>().HasNotes(Tenant, localStreamID));
    }

    [Fact]
    public async Task TheSessionKeepsTheTenantInACookie()
    {
        // The setups match the module calls exactly, including the 360 passed to createCookie and
        // the cookie name passed to getCookie.
        var module = JSInterop.SetupModule("./_content/NS.UI.Components/cookieHandler.js");
        module.SetupVoid("createCookie", "SelectedTenantCode", "demo", 360).SetVoidResult();
        module.Setup<string>("getCookie", "SelectedTenantCode").SetResult("demo");

        // The session is built directly on bUnit's JS runtime, without a rendered component.
        var session = new BlazorWASMUserSessionState(JSInterop.JSRuntime);
        await session.SetActiveTenant("demo");
        Assert.Equal("demo", await session.GetActiveTenantCode());
        // This confirms the tenant was written through createCookie and not only held in memory.
        module.VerifyInvoke("createCookie");
    }
}
