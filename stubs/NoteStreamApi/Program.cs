// Part of the stand-in for the NoteStream API server (which can't be had here): the host, its wiring,
// the API key and tenant checks, and the JSON helpers every route uses.
using System.Text;
using B3.Common.ErrorHandling.Exceptions;
using B3.Common.Logging;
using B3.Common.SimpleLogging.Console;
using B3.CQRS.Core.Base;
using B3.CQRS.Core.CQRS;
using B3.CQRS.Core.EventStore;
using B3.Data.Core.Repositories;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using NoteStreamApi;
using NS.Core.Configuration;
using NS.Core.Domain.Asset.ReadModel;
using NS.Core.Domain.Asset.ReadModel.WriteHandlers;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.Mark.ReadModel.WriteHandlers;
using NS.Core.Domain.ProcessManagers;
using NS.Core.Model;
using NS.Core.Repositories;
using AssetAggregate = NS.Core.Domain.Asset.Model.Asset;
using MarkAggregate = NS.Core.Domain.Mark.Model.Mark;
using NoteStreamAggregate = NS.Core.Domain.NoteStream.Model.NoteStream;

var builder = WebApplication.CreateBuilder(args);
// The built client's files, from the app project's output.
builder.WebHost.UseStaticWebAssets();
var services = builder.Services;

services.Configure<NoteAPIConfiguration>(builder.Configuration.GetSection("NoteAPIConfiguration"));
services.AddSingleton<ConsoleEventLogger>();
services.AddSingleton<IErrorLogger>(sp => sp.GetRequiredService<ConsoleEventLogger>());
services.AddSingleton<IEventLogger>(sp => sp.GetRequiredService<ConsoleEventLogger>());
services.AddSingleton<IEventStore, InMemoryEventStore>();

services.AddSingleton<InMemoryRepositoryCache<SiteMark>>();
services.AddSingleton<IEntityRepositoryCache<SiteMark, Guid>>(sp => sp.GetRequiredService<InMemoryRepositoryCache<SiteMark>>());
services.AddSingleton<IEntityRepositoryCache<SiteAsset, Guid>, InMemoryRepositoryCache<SiteAsset>>();
services.AddSingleton<IEntityRepositoryCache<AssetStatusType, Guid>, InMemoryRepositoryCache<AssetStatusType>>();
services.AddSingleton<NotableThingRepositoryFactory>();
services.AddSingleton<INotableThingRepositoryFactory>(sp => sp.GetRequiredService<NotableThingRepositoryFactory>());
services.AddSingleton<InMemoryRepositoryCache<Group>>();
services.AddSingleton<InMemoryRepositoryCache<NotableThing2Group>>();
services.AddSingleton<InMemoryRepositoryCache<Checklist>>();
services.AddSingleton<NoteFileStore>();

services.AddSingleton<IMessageDispatcher>(sp =>
{
    var dispatcher = new MessageDispatcher(sp.GetRequiredService<IEventStore>(), sp.GetRequiredService<IEventLogger>());
    dispatcher.ScanInstanceForCommandHandlers(new NoteStreamAggregate());
    dispatcher.ScanInstanceForCommandHandlers(new MarkAggregate());
    dispatcher.ScanInstanceForCommandHandlers(new AssetAggregate());

    // The server's own subscribers keep the SiteMark and SiteAsset read models and each thing's DateUpdated.
    var tenantCodes = Tenants.Codes(sp.GetRequiredService<IConfiguration>());
    dispatcher.ScanInstanceForSubscribersPerTenantList(ActivatorUtilities.CreateInstance<SiteMarkWriterHandler>(sp), tenantCodes);
    dispatcher.ScanInstanceForSubscribersPerTenantList(ActivatorUtilities.CreateInstance<SiteAssetWriterHandler>(sp), tenantCodes);
    dispatcher.ScanInstanceForSubscribersPerTenantList(ActivatorUtilities.CreateInstance<NoteStreamProcessManager>(sp), tenantCodes);
    return dispatcher;
});

var app = builder.Build();
var knownTenants = Tenants.Codes(app.Configuration);

// Every route but the NoteFile ones takes the API key, and answers a domain error with 400.
var api = app.MapGroup("/").AddEndpointFilter(async (context, next) =>
{
    var http = context.HttpContext;
    var config = http.RequestServices.GetRequiredService<IOptionsMonitor<NoteAPIConfiguration>>().CurrentValue;
    if (!config.DisableAuthorizationRequirement
        && (string.IsNullOrEmpty(config.APIKey) || http.Request.Headers["X-API-Key"].ToString() != config.APIKey))
        return Json.Text("A valid X-API-Key header is required.", StatusCodes.Status401Unauthorized);

    if (http.GetRouteValue("t") is string tenantCode && !knownTenants.Contains(tenantCode))
        return Json.Text($"Unknown tenant '{tenantCode}'.", StatusCodes.Status404NotFound);

    try
    {
        return await next(context);
    }
    catch (Exception ex) when (ex is SimpleFriendlyException or BadRequestException or JsonException)
    {
        return Json.Text(ex.Message, StatusCodes.Status400BadRequest);
    }
});

api.MapNotableThingRoutes();
api.MapNoteStreamAndMarkRoutes();
api.MapGroupAndChecklistRoutes();
app.MapNoteFileRoutes();

// The client: its framework files, its wwwroot, and index.html for the addresses of its pages.
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program { }

namespace NoteStreamApi
{
    public static class Tenants
    {
        /// <summary>The TenantCodes array of the configuration; none when it is missing.</summary>
        public static string[] Codes(IConfiguration configuration)
            => configuration.GetSection("TenantCodes").Get<string[]>() ?? [];
    }

    /// <summary>An error in what the caller sent, answered 400 with the message.</summary>
    public sealed class BadRequestException(string message) : Exception(message);

    /// <summary>Newtonsoft JSON in and out, the way the client writes and reads it; dates in UTC.</summary>
    public static class Json
    {
        public static readonly JsonSerializerSettings Settings = new() { DateTimeZoneHandling = DateTimeZoneHandling.Utc };

        public static IResult Send(object value, int statusCode = StatusCodes.Status200OK)
            => Results.Content(JsonConvert.SerializeObject(value, Settings), "application/json", Encoding.UTF8, statusCode);

        public static IResult Text(string text, int statusCode = StatusCodes.Status200OK)
            => Results.Content(text, "text/plain", Encoding.UTF8, statusCode);

        public static async Task<T> Read<T>(HttpRequest request) => (T)await Read(request, typeof(T));

        public static async Task<object> Read(HttpRequest request, Type type)
        {
            using var reader = new StreamReader(request.Body);
            var body = await reader.ReadToEndAsync();
            return JsonConvert.DeserializeObject(body, type, Settings)
                   ?? throw new BadRequestException($"The request body must be a {type.Name} as JSON.");
        }
    }
}
