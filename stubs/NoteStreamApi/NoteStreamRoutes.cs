// Part of the stand-in for the NoteStream API server (which can't be had here): note stream and mark
// commands through the domain's dispatcher, the hydrated streams, and the SiteMark read model.
using B3.CQRS.Core.Base;
using B3.CQRS.Core.CQRS;
using B3.CQRS.Core.EventStore;
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.NoteStream.Commands;
using NoteStreamAggregate = NS.Core.Domain.NoteStream.Model.NoteStream;

namespace NoteStreamApi;

public static class NoteStreamRoutes
{
    private static readonly Dictionary<string, Type> NoteStreamCommands = new[]
    {
        typeof(SaveNote), typeof(CreateNoteStreamForRecord), typeof(CreateNoteStreamForSite),
        typeof(CreateNoteStreamForMark), typeof(AddNoteAttachment), typeof(DeleteNote)
    }.ToDictionary(q => q.Name);

    private static Task<NoteStreamAggregate> Hydrate(string tenantCode, Guid id, HttpContext http)
        => AggregateFactory.GetHydratedAggregate<NoteStreamAggregate>(id, tenantCode,
            http.RequestServices.GetRequiredService<IEventStore>(), http.RequestServices, http.RequestAborted);

    public static void MapNoteStreamAndMarkRoutes(this IEndpointRouteBuilder api)
    {
        api.MapPost("NoteStreamCommands/{t}/{command}", async (string t, string command, HttpRequest request, IMessageDispatcher dispatcher) =>
        {
            if (!NoteStreamCommands.TryGetValue(command, out var type))
                return Json.Text($"No note stream command '{command}'.", StatusCodes.Status404NotFound);
            await dispatcher.SendCommand((DomainCommand)await Json.Read(request, type), t);
            return Results.Ok();
        });

        api.MapGet("{t}/note-stream/{id:guid}", async (string t, Guid id, HttpContext http) =>
        {
            var stream = await Hydrate(t, id, http);
            return Json.Send(stream.IsStreamInitialized ? stream : null);
        });

        api.MapGet("{t}/note-stream/{id:guid}/exists", async (string t, Guid id, HttpContext http)
            => Json.Text((await Hydrate(t, id, http)).IsStreamInitialized ? "true" : "false"));

        api.MapGet("{t}/note-stream/{id:guid}/hasnotes", async (string t, Guid id, HttpContext http) =>
        {
            var stream = await Hydrate(t, id, http);
            return Json.Text(stream.IsStreamInitialized && stream.Notes.Count > 0 ? "true" : "false");
        });

        api.MapPost("MarkCommands/{t}/CreateMarkForNotableThing", async (string t, HttpRequest request, IMessageDispatcher dispatcher) =>
        {
            var command = await Json.Read<CreateMarkForNotableThing>(request);
            if (command.Coordinates == null) throw new BadRequestException("A mark needs its Coordinates.");
            await dispatcher.SendCommand(command, t);
            return Results.Ok();
        });

        // SiteMarkWriterHandler keeps these rows as marks are created.
        api.MapGet("SiteMarkQueries/{t}/GetByNotableThingID/{id:guid}", async (string t, Guid id, InMemoryRepositoryCache<SiteMark> siteMarks)
            => Json.Send(await siteMarks.For(t).GetBy(nameof(SiteMark.RelatedNotableThingID), id)));

        api.MapGet("SiteMarkQueries/{t}/{id:guid}", async (string t, Guid id, InMemoryRepositoryCache<SiteMark> siteMarks)
            => Json.Send(await siteMarks.For(t).GetByID(id)));

        api.MapPost("SiteMarkCommands/{t}/ClearAllSiteMarksForNotableThing/{notableThingID:guid}",
            async (string t, Guid notableThingID, InMemoryRepositoryCache<SiteMark> siteMarks) =>
            {
                var repository = siteMarks.For(t);
                foreach (var siteMark in await repository.GetBy(nameof(SiteMark.RelatedNotableThingID), notableThingID))
                    await repository.Delete(siteMark._id);
                return Results.Ok();
            });
    }
}
