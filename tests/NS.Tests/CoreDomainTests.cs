/*
 * Exercises the domain aggregates without HTTP, through a MessageDispatcher over an
 * InMemoryEventStore. Commands go in through SendCommand, and state is read back by replaying the
 * stored events with AggregateFactory. xUnit builds a new instance for each test, so every test
 * gets its own empty store and dispatcher. The file also checks the email and phone validators and
 * the conversion from UTC to a user's time zone.
 */
using B3.Common.ErrorHandling.Exceptions;
using B3.Common.SimpleLogging.Console;
using B3.CQRS.Core.Base;
using B3.CQRS.Core.CQRS;
using B3.CQRS.Core.EventStore;
using NS.Core.Domain.Asset.Commands;
using NS.Core.Domain.Asset.Model;
using NS.Core.Domain.Asset.Model.ValueObjects;
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Domain.Services;
using NS.Core.Validators;

namespace NS.Tests;

public class CoreDomainTests
{
    const string Tenant = "demo";
    /// <summary>
    /// This store is shared by the dispatcher and by every read in the test, so reads see exactly
    /// the events the commands stored.
    /// </summary>
    readonly InMemoryEventStore _store = new();
    readonly MessageDispatcher _dispatcher;

    public CoreDomainTests()
    {
        // Joined as StartupServicesExtensions joins it.
        _dispatcher = new MessageDispatcher(_store, new ConsoleEventLogger());
        _dispatcher.ScanInstanceForCommandHandlers(new NoteStream());
        _dispatcher.ScanInstanceForCommandHandlers(new Mark());
        _dispatcher.ScanInstanceForCommandHandlers(new Asset());
    }

    /// <summary>
    /// Each call replays the stream's events from the start, so a read made after a command
    /// reflects that command.
    /// </summary>
    Task<NoteStream> Stream(Guid id) => AggregateFactory.GetHydratedAggregate<NoteStream>(id, Tenant, _store, null, default);

    static Note NewNote(Guid id, string content) => new() { ID = id, NoteType = "Text", Content = content, CreatedBy = "admin" };

    [Fact]
    public async Task NoteStreamsAreCreatedAndNotesSavedReplacedAttachedAndDeleted()
    {
        var site = Guid.NewGuid(); var record = Guid.NewGuid(); var mark = Guid.NewGuid();
        // A site's stream uses the site's own ID both as its aggregate ID and as
        // SiteNotableThingID.
        await _dispatcher.SendCommand(new CreateNoteStreamForSite { AggregateID = site, TenantCode = Tenant, SiteName = "North Yard", SiteNotableThingID = site }, Tenant);
        await _dispatcher.SendCommand(new CreateNoteStreamForRecord { AggregateID = record, TenantCode = Tenant, RelatedRecordID = record, RelatedDataListName = "Asset", RelatedRecordFriendlyID = "pump-a" }, Tenant);
        await _dispatcher.SendCommand(new CreateNoteStreamForMark { AggregateID = mark, TenantCode = Tenant, MarkID = mark, MarkTitle = "Leak", MarkFriendlyID = "Leak - 5x10" }, Tenant);

        // The expected Title comes from SiteName for a site and from RelatedRecordFriendlyID for a
        // record. RelatedRecordType is "Site" for the site stream and the RelatedDataListName for
        // the record stream.
        Assert.Equal(("North Yard", "Site"), ((await Stream(site)).Title, (await Stream(site)).RelatedRecordType));
        Assert.Equal(("pump-a", "Asset"), ((await Stream(record)).Title, (await Stream(record)).RelatedRecordType));
        // Spaces are removed from the friendly ID: "Leak - 5x10" is expected back as "Leak-5x10".
        Assert.Equal("Leak-5x10", (await Stream(mark)).RelatedRecordFriendlyID);

        var noteID = Guid.NewGuid();
        await _dispatcher.SendCommand(new SaveNote { AggregateID = site, Note = NewNote(noteID, "first") }, Tenant);
        // Saving the same note ID twice replaces the note rather than adding a second one, so
        // Notes holds one entry, the later "second".
        await _dispatcher.SendCommand(new SaveNote { AggregateID = site, Note = NewNote(noteID, "second") }, Tenant);
        Assert.Equal("second", Assert.Single((await Stream(site)).Notes).Value.Content);

        // The attachment is added to the existing note found by NoteID.
        await _dispatcher.SendCommand(new AddNoteAttachment { AggregateID = site, NoteID = noteID, Attachment = new FileAttachment("a.png", "image/png", "site") }, Tenant);
        Assert.Equal("a.png", Assert.Single(Assert.Single((await Stream(site)).Notes).Value.FileAttachments).FileName);

        // After the delete, Notes is empty; the note is removed, not kept with a flag.
        await _dispatcher.SendCommand(new DeleteNote { AggregateID = site, NoteID = noteID }, Tenant);
        Assert.Empty((await Stream(site)).Notes);
    }

    [Fact]
    public async Task SavingToAStreamNeverCreatedThrowsAndStoresNothing()
    {
        var id = Guid.NewGuid();
        // A command on an ID that no create command has used throws SimpleFriendlyException, which
        // the API's filter answers with 400. The stream for that ID then has no events stored.
        await Assert.ThrowsAsync<SimpleFriendlyException>(() =>
            _dispatcher.SendCommand(new SaveNote { AggregateID = id, Note = NewNote(Guid.NewGuid(), "lost") }, Tenant));
        Assert.Empty(await _store.GetEvents(Tenant, nameof(NoteStream), id));
    }

    [Fact]
    public async Task MarksAndAssetsTakeFriendlyIDsFromPrefixAndCoordinates()
    {
        var markID = Guid.NewGuid(); var assetID = Guid.NewGuid();
        // The expected IDs fit the centre of the rectangle when the four numbers are read as two
        // corners. For the mark, (0+10)/2=5 and (0+20)/2=10 give "NorthWall-5x10". For the asset,
        // (2+6)/2=4 and (2+4)/2=3 give "PumpA-4x3". The spaces in each prefix are dropped.
        await _dispatcher.SendCommand(new CreateMarkForNotableThing { AggregateID = markID, FriendlyIDPrefix = "North Wall", Coordinates = new MarkCoordinates(0, 0, 10, 20), Type = MarkTypes.InfoMark }, Tenant);
        // This mark has no prefix, title or type; the static call at the end shows the "Mark"
        // prefix its ID is built from.
        await _dispatcher.SendCommand(new CreateMarkForNotableThing { AggregateID = Guid.NewGuid(), Coordinates = new MarkCoordinates(0, 0, 2, 2) }, Tenant);
        await _dispatcher.SendCommand(new CreateAssetForSite { AggregateID = assetID, Title = "Pump", FriendlyIDPrefix = "Pump A", Coordinates = new AssetCoordinates(2, 2, 6, 4) }, Tenant);

        var mark = await AggregateFactory.GetHydratedAggregate<Mark>(markID, Tenant, _store, null, default);
        var asset = await AggregateFactory.GetHydratedAggregate<Asset>(assetID, Tenant, _store, null, default);
        // With no Title sent, the mark's title is "Mark", and its note stream ID is the mark's own
        // ID.
        Assert.Equal(("NorthWall-5x10", "Mark", markID), (mark.FriendlyID, mark.Title, mark.MarkNoteStreamID));
        Assert.Equal("PumpA-4x3", asset.FriendlyID);
        // GetMarkFriendlyID is static, so it can be checked without building or hydrating a mark:
        // centre (1,1) gives "Mark-1x1".
        Assert.Equal("Mark-1x1", Mark.GetMarkFriendlyID("Mark", new MarkCoordinates(0, 0, 2, 2).Rectangle));
    }

    [Fact]
    public void EmailValidatorAcceptsAddressesAndRefusesTheRest()
    {
        Assert.True(RegexEmailValidator.IsValid("ann@example.com"));
        // A domain with non-ASCII letters is accepted.
        Assert.True(RegexEmailValidator.IsValid("ann@bücher.de"));
        Assert.False(RegexEmailValidator.IsValid(" "));
        Assert.False(RegexEmailValidator.IsValid(null));
        // A domain with no dot is refused.
        Assert.False(RegexEmailValidator.IsValid("ann@example"));
        Assert.False(RegexEmailValidator.IsValid("ann smith@example.com"));
        Assert.False(RegexEmailValidator.IsValid("ann@@example.com"));
    }

    [Fact]
    public void PhoneValidatorAcceptsTenDigitsAndRefusesPrefixesAndExtensions()
    {
        // Ten digits pass with parentheses, dots, spaces, dashes or no separators at all.
        Assert.True(RegexPhoneValidator.IsValid("(555) 123-4567"));
        Assert.True(RegexPhoneValidator.IsValid("555.123.4567"));
        Assert.True(RegexPhoneValidator.IsValid("5551234567"));
        // A country-code prefix, an extension or only seven digits make the number invalid.
        Assert.False(RegexPhoneValidator.IsValid("+1 555 123 4567"));
        Assert.False(RegexPhoneValidator.IsValid("555-123-4567 x12"));
        Assert.False(RegexPhoneValidator.IsValid("555-1234"));
        Assert.False(RegexPhoneValidator.IsValid(null));
    }

    [Fact]
    public void UtcTimesShiftIntoHonolulu()
    {
        var utc = new DateTime(2025, 3, 4, 22, 5, 0, DateTimeKind.Utc);
        // Honolulu is ten hours behind UTC all year with no daylight saving, so 22:05 UTC becomes
        // 12:05. The second assert shows that a time of Unspecified kind is treated as UTC.
        Assert.Equal(new DateTime(2025, 3, 4, 12, 5, 0), utc.ToUsersLocalTime("Pacific/Honolulu"));
        Assert.Equal(new DateTime(2025, 3, 4, 12, 5, 0), DateTime.SpecifyKind(utc, DateTimeKind.Unspecified).ToUsersLocalTime("Pacific/Honolulu"));
    }
}
