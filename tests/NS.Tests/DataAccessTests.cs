/*
 * Drives the client's data-access layer against the shared API host. Each test builds its own
 * client scope with AddNoteClient, writes through UI commands, and reads back through UI or API
 * queries. Some tests then call SetOnline(false) to check that cached reads and queued writes take
 * over from the API. The last test skips the client and works on the host's own services, to check
 * what the server's subscribers project when a command is sent.
 */
using B3.CQRS.Core.CQRS;
using B3.Data.Core.Repositories;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using NS.API.Core.Model;
using NS.Core.Domain.Asset.Commands;
using NS.Core.Domain.Asset.Model.ValueObjects;
using NS.Core.Domain.Asset.ReadModel;
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Model;
using NS.Core.Repositories;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Commands.UICommands;
using NS.UI.DataAccess.Queries;
using NS.UI.DataAccess.Queries.APIQueries;
using NS.UI.DataAccess.Queries.UIQueries;
using NS.UI.DataAccess.UIBackgroundTasks.Core;
using NS.UI.DataAccess.UIQueries;

namespace NS.Tests;

[Collection(nameof(ApiHost))]
public class DataAccessTests(ApiHost api)
{
    const string Tenant = ApiHost.Tenant;

    /// <summary>
    /// Each call builds a new provider and scope, so tests do not share client singletons. The
    /// client services are given bUnit's JS runtime as their IJSRuntime.
    /// </summary>
    IServiceProvider Client(string apiKey = ApiHost.APIKey)
    {
        var services = new ServiceCollection().AddNoteClient(api.Url, apiKey);
        services.AddSingleton<IJSRuntime>(new BunitJSInterop().JSRuntime);
        return services.BuildServiceProvider().CreateScope().ServiceProvider;
    }

    /// <summary>
    /// Every thing gets a fresh ID and belongs to "admin", so it matches the OwnedBy queries below.
    /// </summary>
    static NoteThingViewModel Thing(string name, NotableThingTypes type = NotableThingTypes.Site)
        => new() { _id = Guid.NewGuid(), TenantCode = Tenant, FriendlyID = name, NotableThingType = type, OwnedBy = "admin" };

    static Note NewNote(string content) => new() { ID = Guid.NewGuid(), NoteType = "General", Content = content, CreatedBy = "admin" };

    [Fact]
    public async Task ThingsReadOnlineAreAnsweredFromTheCacheOffline()
    {
        var client = Client();
        var thing = Thing("north-yard-" + Guid.NewGuid().ToString("N")[..6]);
        await client.GetRequiredService<INotableThingUICommands>().Upsert(Tenant, thing);
        var queries = client.GetRequiredService<INotableThingUIQueries>();

        Assert.Equal(thing.FriendlyID, (await queries.GetByID(Tenant, thing._id)).FriendlyID);
        // The host is shared, so this list also holds admin-owned things made by other tests;
        // hence Contains here and a comparison of whole sets offline.
        var online = await queries.GetByFieldValue(Tenant, "OwnedBy", "admin");
        Assert.Contains(online, q => q._id == thing._id);

        // A note stream in the same cache is not a thing.
        var streamID = Guid.NewGuid();
        // Created after the online read, so an offline answer that counted this stream as a thing
        // would no longer match the online list.
        await client.GetRequiredService<INoteStreamUICommands>().SendCreateNoteStreamForRecordCommand(Tenant, new CreateNoteStreamForRecord { AggregateID = streamID, TenantCode = Tenant, RelatedRecordID = streamID });

        client.SetOnline(false);
        // Offline, the same queries must be answered from what the client cached during the online
        // reads.
        Assert.Equal(thing.FriendlyID, (await queries.GetByID(Tenant, thing._id)).FriendlyID);
        var offline = await queries.GetByFieldValue(Tenant, "OwnedBy", "admin");
        // Both ID lists are sorted first, so only membership is compared and order does not
        // matter.
        Assert.Equal(online.Select(q => q._id).Order(), offline.Select(q => q._id).Order());
    }

    [Fact]
    public async Task NotesReachTheAPIOnlineAndAreQueuedOffline()
    {
        var client = Client();
        var commands = client.GetRequiredService<INoteStreamUICommands>();
        var streamID = Guid.NewGuid();
        await commands.SendCreateNoteStreamForRecordCommand(Tenant, new CreateNoteStreamForRecord { AggregateID = streamID, TenantCode = Tenant, RelatedRecordID = streamID, RelatedDataListName = "Asset", RelatedRecordFriendlyID = "pump" });
        await commands.SendSaveNoteCommand(Tenant, new SaveNote { AggregateID = streamID, Note = NewNote("online") });
        // The save is read back with an API query, which proves it reached the server and not just
        // the cache.
        Assert.Equal("online", Assert.Single((await client.GetRequiredService<INoteStreamAPIQueries>().GetByID(Tenant, streamID)).Notes).Content);

        client.SetOnline(false);
        var offlineNote = NewNote("offline");
        // Offline, both the save and the delete, whose note ID matches no note, are held back from
        // the API.
        await commands.SendSaveNoteCommand(Tenant, new SaveNote { AggregateID = streamID, Note = offlineNote });
        await commands.SendDeleteNoteCommand(Tenant, streamID, Guid.NewGuid());

        var cached = await client.GetRequiredService<INoteStreamUIQueries>().GetNoteStreamNotes(Tenant, streamID);
        // The cache shows the offline note after the online one; the delete of an unknown ID
        // leaves the cached notes unchanged.
        Assert.Equal(["online", "offline"], cached.Select(q => q.Content));
        // The server still has only the note saved online.
        Assert.Single((await client.GetRequiredService<INoteStreamAPIQueries>().GetByID(Tenant, streamID)).Notes);

        var store = client.GetRequiredService<NSIndexedDb>();
        // PopPendingTask removes and returns the queued tasks in the order they were sent, each
        // named by its command type's full name. It returns null once the queue is empty.
        Assert.Equal(typeof(SaveNote).FullName, (await UIBackgroundTaskManager.PopPendingTask(store)).TaskName);
        Assert.Equal(typeof(DeleteNote).FullName, (await UIBackgroundTaskManager.PopPendingTask(store)).TaskName);
        Assert.Null(await UIBackgroundTaskManager.PopPendingTask(store));
    }

    [Fact]
    public async Task AMarkIsListedAndANoteOnItTouchesItsThing()
    {
        var client = Client();
        var thing = Thing("east-wall");
        await client.GetRequiredService<INotableThingUICommands>().Upsert(Tenant, thing);
        var markID = Guid.NewGuid();
        // The same prefix and coordinates as the domain test, so the mark's friendly ID is
        // expected to be "EastWall-5x10".
        await client.GetRequiredService<IMarkUICommands>().SendCreateMarkForNotableThingCommand(Tenant, new CreateMarkForNotableThing
        {
            AggregateID = markID, RelatedNotableThingID = thing._id, Title = "Crack", FriendlyIDPrefix = "East Wall",
            Coordinates = new MarkCoordinates(0, 0, 10, 20), Type = MarkTypes.RedX
        });

        // The SiteMark read model on the server is kept by SiteMarkWriterHandler, so the new mark
        // is listed under its thing.
        var mark = Assert.Single(await client.GetRequiredService<ISiteMarkUIQueries>().GetSiteMarksForNotableThing(Tenant, thing._id));
        Assert.Equal(("EastWall-5x10", "Crack"), (mark.MarkFriendlyID, mark.Title));

        var notes = client.GetRequiredService<INoteStreamUICommands>();
        // The mark's note stream uses the mark's ID as its aggregate ID.
        await notes.SendCreateNoteStreamForMarkCommand(Tenant, new CreateNoteStreamForMark { AggregateID = markID, TenantCode = Tenant, MarkID = markID, MarkTitle = mark.Title, MarkFriendlyID = mark.MarkFriendlyID });
        var things = client.GetRequiredService<INotableThingUIQueries>();
        var before = (await things.GetByID(Tenant, thing._id)).DateUpdated;
        // The pause gives the later save a DateUpdated strictly greater than the one read here.
        await Task.Delay(20);
        await notes.SendSaveNoteCommand(Tenant, new SaveNote { AggregateID = markID, Note = NewNote("seen") });
        // A note saved on the mark's stream must move the thing's DateUpdated forward, through the
        // server's subscribers.
        Assert.True((await things.GetByID(Tenant, thing._id)).DateUpdated > before);
    }

    [Fact]
    public async Task GroupsAreListedCachedLinkedAndDeleted()
    {
        var client = Client();
        var commands = client.GetRequiredService<IGroupCommands>();
        var queries = client.GetRequiredService<IGroupQueries>();
        var groupID = Guid.NewGuid();
        // The expected Title turns the FriendlyID "field_team" into "Field Team", with underscores
        // as spaces and each word capitalised.
        await commands.UpsertGroup(Tenant, new UpsertGroupRequest { _id = groupID, FriendlyID = "field_team", CreatedBy = "admin" });
        Assert.Equal("Field Team", (await queries.GetGroups(Tenant)).Single(q => q._id == groupID).Title);

        client.SetOnline(false);
        // Offline, the group comes from the list cached by the online read above.
        Assert.Contains(await queries.GetGroups(Tenant), q => q._id == groupID);
        // Back online, because the link and delete commands that follow must reach the API.
        client.SetOnline(true);

        var thing = Thing("west-gate");
        await client.GetRequiredService<INotableThingUICommands>().Upsert(Tenant, thing);
        await commands.AddChildThing(Tenant, groupID, new LinkGroupChildEntityRequest { LinkableEntityID = thing._id });
        var groupThings = client.GetRequiredService<IGroupThingQueries>();
        Assert.Equal(thing._id, Assert.Single(await groupThings.GetGroupThings(Tenant, groupID))._id);

        await commands.DeleteChildThing(Tenant, groupID, thing._id);
        Assert.Empty(await groupThings.GetGroupThings(Tenant, groupID));
        await commands.DeleteGroup(Tenant, groupID);
        // After the group is deleted, the online list no longer has it.
        Assert.DoesNotContain(await queries.GetGroups(Tenant), q => q._id == groupID);
    }

    [Fact]
    public async Task ChecklistsAreReadBackByRecordAndStartDate()
    {
        var client = Client();
        var recordID = Guid.NewGuid();
        // A fixed UTC start date, so it survives the Utc date handling in the API's JSON settings
        // and matches exactly on the query.
        var start = new DateTime(2031, 5, 6, 12, 0, 0, DateTimeKind.Utc);
        await client.GetRequiredService<IChecklistCommands>().Upsert(Tenant, new Checklist
        {
            _id = Guid.NewGuid(), ChecklistFriendlyID = "daily-check", TenantCode = Tenant, RelatedRecordID = recordID, ForStartDate = start,
            ChecklistItemsByGroup = new() { ["doors"] = [new ChecklistItem { ItemDescription = "Front door locked" }] }
        });

        var queries = client.GetRequiredService<IChecklistQueries>();
        // The record ID is new, so exactly one checklist matches it. The date query uses Contains,
        // because it lists every checklist of the tenant for that date.
        Assert.Equal("Front door locked", Assert.Single(await queries.GetChecklistsForRecordID(Tenant, recordID)).ChecklistItemsByGroup["doors"][0].ItemDescription);
        Assert.Contains(await queries.GetChecklistsForStartDate(Tenant, start), q => q.RelatedRecordID == recordID);
    }

    [Fact]
    public async Task AnAssetForASiteIsProjectedWithItsStatusColourAndTouchesTheSite()
    {
        // Uses the host's own services, bypassing HTTP and the API-key filter.
        var host = api.Services;
        // The random suffix keeps this status type's friendly ID distinct from any other in the
        // shared host's cache, so the projected colour can only come from this entry.
        var statusFriendlyID = "in-service-" + Guid.NewGuid().ToString("N")[..6];
        await host.GetRequiredService<IEntityRepositoryCache<AssetStatusType, Guid>>().GetRepositoryForTenant(Tenant).Upsert(new AssetStatusType
        {
            _id = Guid.NewGuid(), AssetStatusTypeFriendlyID = statusFriendlyID, ColorHex = "#00aa00", IsDefault = false, SortOrderNumber = 1, DateCreated = DateTime.UtcNow
        });
        var siteID = Guid.NewGuid();
        // DateUpdated starts in the past, so any touch by the subscribers makes it strictly later.
        var before = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var things = await host.GetRequiredService<INotableThingRepositoryFactory>().GetRepositoryForTenant(Tenant);
        await things.Upsert(new NotableThing { _id = siteID, NotableThingFriendlyID = "south-yard", TenantCode = Tenant, NotableThingType = NotableThingTypes.Site, DateUpdated = before });

        var assetID = Guid.NewGuid();
        // The asserts follow right after this call, so the test expects the subscribers' writes to
        // be finished when SendCommand returns.
        await host.GetRequiredService<IMessageDispatcher>().SendCommand(new CreateAssetForSite
        {
            AggregateID = assetID, RelatedNotableThingID = siteID, Title = "Pump", FriendlyIDPrefix = "Pump A",
            Coordinates = new AssetCoordinates(2, 2, 6, 4), AssetStatusTypeFriendlyID = statusFriendlyID, CreatedBy = "admin"
        }, Tenant);

        var asset = await host.GetRequiredService<IEntityRepositoryCache<SiteAsset, Guid>>().GetRepositoryForTenant(Tenant).GetByID(assetID);
        // The friendly ID follows the same rule as in the domain test. The colour is copied from
        // the status type seeded above, and the asset is linked to the site.
        Assert.Equal(("PumpA-4x3", statusFriendlyID, "#00aa00", siteID), (asset.SiteAssetFriendlyID, asset.AssetStatusTypeFriendlyID, asset.AssetStatusColor, asset.RelatedNotableThingID));
        // Creating an asset for the site also moves the site's DateUpdated forward.
        Assert.True((await things.GetByID(siteID)).DateUpdated > before);
    }
}
