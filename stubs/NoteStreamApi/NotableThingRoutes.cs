// Part of the stand-in for the NoteStream API server (which can't be had here): notable things, and the
// share route that would mail or text a link to one.
using System.Globalization;
using NS.Core.Model;

namespace NoteStreamApi;

public static class NotableThingRoutes
{
    /// <summary>The fields of the client's NoteThingViewModel, which it posts to upsert a thing.</summary>
    private sealed class NoteThingBody
    {
        public Guid _id { get; set; }
        public string FriendlyID { get; set; }
        public NotableThingTypes NotableThingType { get; set; }
        public bool HasUserDefinedEventStream { get; set; }
        public string OwnedBy { get; set; }
        public string ImageURI { get; set; }
        public string CreatedBy { get; set; }
    }

    private sealed class ShareRequest
    {
        public string CurrentUserDisplayName { get; set; }
        public string Message { get; set; }
        public Contact Contact { get; set; }
        public string ShareLinkURI { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// A thing with the view model's field names and its type as a number, for the routes the client
    /// reads with System.Text.Json, which can't read NotableThing's type written as a name.
    /// </summary>
    private static object AsViewModel(NotableThing q) => new
    {
        q._id, q.TenantCode, q.FriendlyID, NotableThingType = (int)q.NotableThingType, q.DateCreated, q.DateUpdated,
        q.HasUserDefinedEventStream, q.OwnedBy, q.ImageURI, q.CreatedBy
    };

    /// <summary>A yyyy-MM-dd route value as the start of that day in UTC.</summary>
    public static DateTime Day(string text)
        => DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var day)
            ? day
            : throw new BadRequestException($"'{text}' is not a date written yyyy-MM-dd.");

    public static void MapNotableThingRoutes(this IEndpointRouteBuilder api)
    {
        api.MapPost("NotableThing/{t}", async (string t, HttpRequest request, NotableThingRepositoryFactory things) =>
        {
            var body = await Json.Read<NoteThingBody>(request);
            if (string.IsNullOrWhiteSpace(body.FriendlyID)) throw new BadRequestException("A notable thing needs a FriendlyID.");

            var repository = things.For(t);
            var id = body._id == default ? Guid.NewGuid() : body._id;
            var existing = await repository.GetByID(id);
            var now = DateTime.UtcNow;
            var thing = new NotableThing
            {
                _id = id,
                NotableThingFriendlyID = body.FriendlyID,
                TenantCode = t,
                NotableThingType = body.NotableThingType,
                ImageURI = body.ImageURI,
                HasUserDefinedEventStream = body.HasUserDefinedEventStream,
                OwnedBy = body.OwnedBy,
                CreatedBy = existing?.CreatedBy ?? body.CreatedBy,
                // The view model doesn't carry these, so an update keeps what is stored.
                SortOrder = existing?.SortOrder,
                IsArchived = existing?.IsArchived ?? false,
                Tags = existing?.Tags,
                DateCreated = existing?.DateCreated ?? now,
                DateUpdated = now
            };
            await repository.Upsert(thing);
            return Json.Send(thing);
        });

        api.MapGet("NotableThing/{t}/{id:guid}", async (string t, Guid id, NotableThingRepositoryFactory things)
            => await things.For(t).GetByID(id) is { } thing
                ? Json.Send(thing)
                : Json.Text($"No notable thing '{id}'.", StatusCodes.Status404NotFound));

        api.MapGet("NotableThing/{t}/{field}/{value}", async (string t, string field, string value, NotableThingRepositoryFactory things)
            => Json.Send(await things.For(t).GetBy(field, value)));

        api.MapGet("NotableThing/logs-per-thing/{t}/{id:guid}", (string t, Guid id, NotableThingRepositoryFactory things)
            => Json.Send(things.For(t).Versions(id).Select(AsViewModel)));

        // Things the user owns or created that were created or updated from the first day to the end of the last.
        api.MapGet("NotableThing/{t}/{user}/{from}/{to}", (string t, string user, string from, string to, NotableThingRepositoryFactory things) =>
        {
            var (start, end) = (Day(from), Day(to).AddDays(1));
            bool InRange(DateTime? date) => date >= start && date < end;
            return Json.Send(things.For(t).All()
                .Where(q => (q.OwnedBy == user || q.CreatedBy == user) && (InRange(q.DateCreated) || InRange(q.DateUpdated)))
                .OrderByDescending(q => q.DateUpdated ?? q.DateCreated)
                .Select(AsViewModel));
        });

        // Stands in for the mail and SMS sender: says on the console what it would send.
        api.MapPost("Share/{t}/{shareType}", async (string t, string shareType, HttpRequest request, ILoggerFactory loggers) =>
        {
            if (!Enum.TryParse<ShareTypes>(shareType, true, out var type) || !Enum.IsDefined(type))
                throw new BadRequestException($"'{shareType}' is not a share type: use {string.Join(" or ", Enum.GetNames<ShareTypes>())}.");
            var share = await Json.Read<ShareRequest>(request);
            var contact = share.Contact;
            if (string.IsNullOrWhiteSpace(contact?.EmailAddress) && string.IsNullOrWhiteSpace(contact?.MobilePhone))
                throw new BadRequestException("The contact has neither an email address nor a mobile phone to share with.");

            var text = $"{share.CurrentUserDisplayName} shared the {type} '{share.Title}' with you: {share.Message} {share.ShareLinkURI}";
            var logger = loggers.CreateLogger("Share");
            if (!string.IsNullOrWhiteSpace(contact.EmailAddress))
                logger.LogInformation("[{Tenant}] would email {To}: {Text}", t, contact.EmailAddress, text);
            if (!string.IsNullOrWhiteSpace(contact.MobilePhone))
                logger.LogInformation("[{Tenant}] would text {To}: {Text}", t, contact.MobilePhone, text);
            return Results.Ok();
        });
    }
}
