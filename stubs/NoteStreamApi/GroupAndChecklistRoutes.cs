// Part of the stand-in for the NoteStream API server (which can't be had here): groups, the things
// linked to them, and checklists.
using NS.API.Core.Model;
using NS.Core.Model;

namespace NoteStreamApi;

public static class GroupAndChecklistRoutes
{
    /// <summary>Refuses a parent that doesn't exist, or one that is the child or sits under it.</summary>
    private static void CheckCanBeParent(InMemoryRepository<Group> groups, Guid parentID, Guid childID)
    {
        var byID = groups.All().ToDictionary(q => q._id);
        if (!byID.ContainsKey(parentID)) throw new BadRequestException($"No group '{parentID}' to be the parent.");
        for (Guid? id = parentID; id != null; id = byID.TryGetValue(id.Value, out var group) ? group.ParentGroupID : null)
            if (id == childID) throw new BadRequestException("A group can't be put under itself or under one of its own child groups.");
    }

    private static IResult NoGroup(Guid id) => Json.Text($"No group '{id}'.", StatusCodes.Status404NotFound);

    private static List<Checklist> ChecklistsFor(InMemoryRepository<Checklist> checklists, string user, string from, string to)
    {
        var (start, end) = (NotableThingRoutes.Day(from), NotableThingRoutes.Day(to).AddDays(1));
        return checklists.All()
            .Where(q => q.CreatedBy == user && q.ForStartDate >= start && q.ForStartDate < end)
            .OrderBy(q => q.ForStartDate).ToList();
    }

    public static void MapGroupAndChecklistRoutes(this IEndpointRouteBuilder api)
    {
        api.MapGet("{t}/group", (string t, InMemoryRepositoryCache<Group> groups)
            => Json.Send(groups.For(t).All().OrderBy(q => q.GroupFriendlyID)));

        api.MapPost("{t}/group/upsert", async (string t, HttpRequest request, InMemoryRepositoryCache<Group> groups) =>
        {
            var body = await Json.Read<UpsertGroupRequest>(request);
            if (string.IsNullOrWhiteSpace(body.FriendlyID)) throw new BadRequestException("A group needs a FriendlyID.");

            var repository = groups.For(t);
            var id = body._id == default ? Guid.NewGuid() : body._id;
            if (body.ParentGroupID is { } parentID) CheckCanBeParent(repository, parentID, id);
            var existing = await repository.GetByID(id);
            var now = DateTime.UtcNow;
            var group = new Group
            {
                _id = id,
                GroupFriendlyID = body.FriendlyID,
                TenantCode = t,
                ParentGroupID = body.ParentGroupID,
                CreatedBy = existing?.CreatedBy ?? body.CreatedBy,
                DateCreated = existing?.DateCreated ?? now,
                DateUpdated = now
            };
            await repository.Upsert(group);
            return Json.Send(group);
        });

        api.MapGet("{t}/group/{id:guid}", async (string t, Guid id, InMemoryRepositoryCache<Group> groups)
            => await groups.For(t).GetByID(id) is { } group ? Json.Send(group) : NoGroup(id));

        api.MapDelete("{t}/group/{id:guid}", async (string t, Guid id, InMemoryRepositoryCache<Group> groups,
            InMemoryRepositoryCache<NotableThing2Group> links) =>
        {
            var repository = groups.For(t);
            if (await repository.GetByID(id) == null) return NoGroup(id);
            if (repository.All().Any(q => q.ParentGroupID == id))
                throw new BadRequestException("The group still has child groups: move or remove them first.");
            if ((await links.For(t).GetBy(nameof(NotableThing2Group.GroupID), id)).Any())
                throw new BadRequestException("The group still has things linked to it: unlink them first.");
            await repository.Delete(id);
            return Results.Ok();
        });

        // The groups the user created; ofMyChoosing (in the query) changes nothing here, as there is no
        // membership other than the creator's.
        api.MapGet("{t}/group/user-groups/{user}", (string t, string user, InMemoryRepositoryCache<Group> groups)
            => Json.Send(groups.For(t).All().Where(q => q.CreatedBy == user).OrderBy(q => q.GroupFriendlyID)));

        api.MapGet("{t}/group/{id:guid}/thing", async (string t, Guid id, InMemoryRepositoryCache<Group> groups,
            InMemoryRepositoryCache<NotableThing2Group> links, NotableThingRepositoryFactory things) =>
        {
            if (await groups.For(t).GetByID(id) == null) return NoGroup(id);
            var thingIDs = (await links.For(t).GetBy(nameof(NotableThing2Group.GroupID), id)).Select(q => q.NotableThingID).ToHashSet();
            return Json.Send(things.For(t).All().Where(q => thingIDs.Contains(q._id)));
        });

        api.MapPost("{t}/group/{id:guid}/child-thing", async (string t, Guid id, HttpRequest request, InMemoryRepositoryCache<Group> groups,
            InMemoryRepositoryCache<NotableThing2Group> links, NotableThingRepositoryFactory things) =>
        {
            var body = await Json.Read<LinkGroupChildEntityRequest>(request);
            if (await groups.For(t).GetByID(id) == null) return NoGroup(id);
            if (!await things.For(t).TestIfExists(body.LinkableEntityID))
                throw new BadRequestException($"No notable thing '{body.LinkableEntityID}' to link.");
            var existing = await links.For(t).GetBy(nameof(NotableThing2Group.NotableThingID), body.LinkableEntityID);
            if (!existing.Any(q => q.GroupID == id))
                await links.For(t).Upsert(new NotableThing2Group { _id = Guid.NewGuid(), GroupID = id, NotableThingID = body.LinkableEntityID });
            return Results.Ok();
        });

        api.MapDelete("{t}/group/{id:guid}/child-thing/{thingID:guid}", async (string t, Guid id, Guid thingID,
            InMemoryRepositoryCache<NotableThing2Group> links) =>
        {
            foreach (var link in await links.For(t).GetBy(nameof(NotableThing2Group.GroupID), id))
                if (link.NotableThingID == thingID) await links.For(t).Delete(link._id);
            return Results.Ok();
        });

        api.MapPost("{t}/group/{id:guid}/child-group", async (string t, Guid id, HttpRequest request, InMemoryRepositoryCache<Group> groups) =>
        {
            var childID = (await Json.Read<LinkGroupChildEntityRequest>(request)).LinkableEntityID;
            var repository = groups.For(t);
            if (await repository.GetByID(id) == null) return NoGroup(id);
            if (await repository.GetByID(childID) == null) throw new BadRequestException($"No group '{childID}' to put under it.");
            CheckCanBeParent(repository, id, childID);
            repository.Update(childID, q => (q.ParentGroupID, q.DateUpdated) = (id, DateTime.UtcNow));
            return Results.Ok();
        });

        api.MapDelete("{t}/group/{id:guid}/child-group/{childID:guid}", async (string t, Guid id, Guid childID, InMemoryRepositoryCache<Group> groups) =>
        {
            var repository = groups.For(t);
            if ((await repository.GetByID(childID))?.ParentGroupID != id)
                throw new BadRequestException($"Group '{childID}' is not a child of group '{id}'.");
            repository.Update(childID, q => (q.ParentGroupID, q.DateUpdated) = (null, DateTime.UtcNow));
            return Results.Ok();
        });

        // Json.Settings reads ForStartDate as UTC (shifting a date sent with an offset), so it is stored and returned in UTC.
        api.MapPost("Checklist/{t}", async (string t, HttpRequest request, InMemoryRepositoryCache<Checklist> checklists) =>
        {
            var checklist = await Json.Read<Checklist>(request);
            var repository = checklists.For(t);
            if (checklist._id == default) checklist._id = Guid.NewGuid();
            var existing = await repository.GetByID(checklist._id);
            var now = DateTime.UtcNow;
            checklist.TenantCode = t;
            checklist.CreatedBy = existing?.CreatedBy ?? checklist.CreatedBy;
            checklist.DateCreated = existing?.DateCreated ?? now;
            checklist.DateUpdated = now;
            await repository.Upsert(checklist);
            return Json.Send(checklist);
        });

        api.MapGet("Checklist/{t}/GetByRelatedRecordID/{id:guid}", async (string t, Guid id, InMemoryRepositoryCache<Checklist> checklists)
            => Json.Send(await checklists.For(t).GetBy(nameof(Checklist.RelatedRecordID), id)));

        api.MapGet("Checklist/{t}/GetByStartDate/{date}", (string t, string date, InMemoryRepositoryCache<Checklist> checklists) =>
        {
            var day = NotableThingRoutes.Day(date);
            return Json.Send(checklists.For(t).All().Where(q => q.ForStartDate.Date == day).OrderBy(q => q.ForStartDate));
        });

        api.MapGet("Checklist/{t}/user/{user}/from/{from}/to/{to}", (string t, string user, string from, string to,
            InMemoryRepositoryCache<Checklist> checklists) => Json.Send(ChecklistsFor(checklists.For(t), user, from, to)));

        // One line per (UTC) day that has checklists, starting when the first of them starts.
        api.MapGet("Checklist/{t}/user/{user}/from/{from}/to/{to}/summary", (string t, string user, string from, string to,
            InMemoryRepositoryCache<Checklist> checklists) => Json.Send(ChecklistsFor(checklists.For(t), user, from, to)
                .GroupBy(q => q.ForStartDate.Date)
                .Select(g => new ContactChecklist { StartOfPeriod = g.Min(q => q.ForStartDate) })));
    }
}
