/*
 * Registers the UI data-access layer in dependency injection. It defines an IndexedDB database for
 * the offline task queue and cached items, binds NoteClientAppConfiguration, and adds typed
 * HttpClients that SetNoteStreamAPIHttpClientDefaults configures. It also adds the scoped UI
 * command and query services and the IndexedDB-backed repository caches. Finally it adds a scoped
 * IMessageDispatcher wired to the domain command handlers and to per-tenant write handlers, so
 * commands dispatched in a scope update that scope's cached NoteStream and Mark view models.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using B3.CQRS.Core.CQRS;
using B3.CQRS.Core.EventStore;
using B3.Data.Core.Repositories;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using Blazor.ConnectionStatusDetector;
using DnetIndexedDb;
using DnetIndexedDb.Fluent;
using DnetIndexedDb.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NS.Core;
using NS.Core.Configuration;
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Model;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.Model;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Cache.WriteHandlers;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Commands.APICommands;
using NS.UI.DataAccess.Commands.UICommands;
using NS.UI.DataAccess.Queries;
using NS.UI.DataAccess.Queries.APIQueries;
using NS.UI.DataAccess.Queries.UIQueries;
using NS.UI.DataAccess.UIQueries;
using NS.UI.DataAccess.UIBackgroundTasks.Core;
using NS.UI.DataAccess.UIBackgroundTasks.Tasks;
using Humanizer;
using B3.Common.SimpleLogging.Console;
using NS.API.Core.Model;

namespace NS.UI.DataAccess.Extensions;

public static class StartupServicesExtensions
{
    /// <summary>
    /// supportSiteMarks decides whether the mark and site-mark services are registered; tenantCodes
    /// lists the tenants for which the dispatcher adds write subscribers.
    /// </summary>
    public static void AddNoteStreamDataAccess(
        this IServiceCollection services
        , bool supportSiteMarks, string[] tenantCodes
    )
    {
        // IndexedDB changes a database's object stores only during a version upgrade, so altering
        // the stores below needs a higher version. The options lambda captures this same model
        // object, so the stores added after it are on the model it receives.
        var nsIndexedDb = new IndexedDbDatabaseModel().WithName("NSDb").WithVersion(2);
        // Configure LocalCache and Offline Caching for writes
        services.AddIndexedDbDatabase<NSIndexedDb>(options =>
        {
            options.UseDatabase(nsIndexedDb);
        });

        // Add Global Offline Background Task Queue
        nsIndexedDb.AddStore<UIBackgroundTaskQueueItem>();

        nsIndexedDb.AddStore<CachedItem>();

        // Add EntityRepositoryCache to local store (IndexedDB) in the UI.
        services.AddScoped<IDataListRecordCache, DataListRecordCache>();
        services.AddScoped<IOfflineCache, OfflineCache>();

        // Get Client App Configuration
        services.AddOptions<NoteClientAppConfiguration>().BindConfiguration("NoteClientAppConfiguration")
            .ValidateDataAnnotations();
        // Resolving NoteClientAppConfiguration directly gives an instance that the container
        // builds through its constructor, separate from the bound options value read in
        // SetNoteStreamAPIHttpClientDefaults.
        services.AddScoped<NoteClientAppConfiguration>();

        // Every NoteStream API client sends NoteClientAppConfiguration.APIKey as X-API-Key.
        services.AddTransient<NoteStreamAPIKeyDelegatingHandler>();
        // ConfigureHttpClientDefaults applies to every client that the HttpClient factory builds
        // in this container, not only to the typed clients below.
        services.ConfigureHttpClientDefaults(builder => builder.AddHttpMessageHandler<NoteStreamAPIKeyDelegatingHandler>());

        // Only the mark and site-mark registrations depend on this flag; the dispatcher below
        // scans the Mark command handlers either way.
        if (supportSiteMarks)
        {
            // Each typed client is registered as transient with a factory HttpClient, which
            // SetNoteStreamAPIHttpClientDefaults configures when the client is created.
            services.AddHttpClient<IMarkAPICommands, Commands.APICommands.MarkCommands>(SetNoteStreamAPIHttpClientDefaults);
            services.AddScoped<IMarkUICommands, MarkUICommands>();
            services.AddHttpClient<ISiteMarkAPIQueries, Queries.APIQueries.SiteMarkQueries>(SetNoteStreamAPIHttpClientDefaults);
            services.AddHttpClient<ISiteMarkCommands, SiteMarkCommands>(SetNoteStreamAPIHttpClientDefaults);
            services.AddScoped<ISiteMarkUIQueries, SiteMarkUIQueries>();
        }

        // INotableThingAPIQueries
        services.AddHttpClient<INotableThingAPIQueries, NotableThingAPIQueries>(SetNoteStreamAPIHttpClientDefaults);
        services.AddHttpClient<INotableThingAPICommands, NotableThingAPICommands>(SetNoteStreamAPIHttpClientDefaults);
        services.AddScoped<INotableThingUICommands, NotableThingUICommands>();
        services.AddScoped<INotableThingUIQueries, NotableThingUIQueries>();

        
        // IShareCommands
        services.AddHttpClient<IShareCommands, ShareCommands>(SetNoteStreamAPIHttpClientDefaults);

        // INoteStreamAPIQueries
        services.AddHttpClient<INoteStreamAPIQueries, NoteStreamAPIQueries>(SetNoteStreamAPIHttpClientDefaults);
        services.AddHttpClient<INoteStreamAPICommands, NoteStreamAPICommands>(SetNoteStreamAPIHttpClientDefaults);

        // INoteStreamUIQueries
        services.AddScoped<INoteStreamUIQueries, NoteStreamUIQueries>();


        // INoteStreamUICommands
        services.AddScoped<INoteStreamUICommands, NoteStreamUICommands>();


        // IChecklistQueries
        services.AddHttpClient<IChecklistQueries, ChecklistQueries>(SetNoteStreamAPIHttpClientDefaults);
        services.AddHttpClient<IChecklistCommands, ChecklistCommands>(SetNoteStreamAPIHttpClientDefaults);
        // All these clients share one base address, so each class supplies its own route prefix,
        // such as Checklist/{tenant} or {tenant}/group.
        services.AddHttpClient<IGroupCommands, GroupCommands>(SetNoteStreamAPIHttpClientDefaults);
        services.AddHttpClient<IGroupQueries, GroupQueriesWithOfflineSupport>(SetNoteStreamAPIHttpClientDefaults);
        services.AddHttpClient<IGroupThingQueries, GroupThingQueries>(SetNoteStreamAPIHttpClientDefaults);


        // IEntityRepositoryCache<NoteStreamViewModel, Guid>
        services.AddScoped<IEntityRepositoryCache<NoteStreamViewModel, Guid>>(provider =>
        {
            // GetService returns null when nothing is registered. IDataListRecordCache is
            // registered as scoped above, so all three repository caches in a scope share one
            // instance.
            var dataListRecordCache = provider.GetService<IDataListRecordCache>();

            return new IndexedDbEntityRepositoryCache<NoteStreamViewModel>(dataListRecordCache);
        });

        // IEntityRepositoryCache<NoteThingViewModel>
        services.AddScoped<IEntityRepositoryCache<NoteThingViewModel, Guid>>(provider =>
        {
            var dataListRecordCache = provider.GetService<IDataListRecordCache>();

            return new IndexedDbEntityRepositoryCache<NoteThingViewModel>(dataListRecordCache);
        });

        // IEntityRepositoryCache<MarkViewModel>
        services.AddScoped<IEntityRepositoryCache<MarkViewModel, Guid>>(provider =>
        {
            var dataListRecordCache = provider.GetService<IDataListRecordCache>();

            return new IndexedDbEntityRepositoryCache<MarkViewModel>(dataListRecordCache);
        });


        // IMessageDispatcher
        var eventStore = new InMemoryEventStore();
        // The event store and logger are created once here and captured by the factory below.
        // Every scope therefore gets its own newly built dispatcher, with handlers scanned again,
        // but all dispatchers share this store and logger.
        var eventLogger = new ConsoleEventLogger();
        services.AddScoped<IMessageDispatcher>(provider =>
        {
            // Resolved from the requesting scope, so the write handlers update the same cache
            // instances that other scoped services in that scope receive.
            var noteStreamRepositoryCache = provider.GetService<IEntityRepositoryCache<NoteStreamViewModel, Guid>>();
            var markRepositoryCache = provider.GetService<IEntityRepositoryCache<MarkViewModel, Guid>>();

            // Create an instance of the message dispatcher
            var messageDispatcher = new MessageDispatcher(eventStore, eventLogger);

            // Scan for command handlers in the NoteStream assembly
            messageDispatcher.ScanInstanceForCommandHandlers(new NoteStream());
            // Mark Handlers
            messageDispatcher.ScanInstanceForCommandHandlers(new Mark());

            // Scan for write event subscribers in the NoteStream assembly
            messageDispatcher.ScanInstanceForSubscribersPerTenantList(new NoteStreamWriteHandler(noteStreamRepositoryCache), tenantCodes );
            messageDispatcher.ScanInstanceForSubscribersPerTenantList(new MarkWriteHandler(markRepositoryCache), tenantCodes);

            return messageDispatcher;
        });
    } // AddNoteStreamDataAccess


    /// <summary>
    /// Set Note Stream API HttpClient Defaults
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="c"></param>
    private static void SetNoteStreamAPIHttpClientDefaults(IServiceProvider serviceProvider, HttpClient c)
    {
        // IOptionsSnapshot is a scoped service, so a scope is created to resolve it and is
        // disposed when the method returns.
        using var scope = serviceProvider.CreateScope();
        var noteStreamConfigOptions = scope.ServiceProvider.GetRequiredService<IOptionsSnapshot<NoteClientAppConfiguration>>();
        var noteStreamConfig = noteStreamConfigOptions.Value;

        // A missing or empty URL throws when a client is being configured, not at registration.
        if (string.IsNullOrEmpty(noteStreamConfig.NoteStreamAPIURL))
            throw new Exception($"NoteStreamAPIURL not found in {nameof(NoteClientAppConfiguration)}");

        // The trailing slash keeps the base path during relative resolution. With base path /api
        // the route Checklist/abc resolves to /Checklist/abc, but with /api/ it resolves to
        // /api/Checklist/abc.
        c.BaseAddress = noteStreamConfig.NoteStreamAPIURL.EnsureLastSlash().ToAbsoluteUri();
        c.MaxResponseContentBufferSize = int.MaxValue;
        // An unset OperationTimeout (TimeSpan.Zero) becomes five minutes; any other value, such as
        // 30 seconds, is used as it is.
        c.Timeout = (noteStreamConfig.OperationTimeout == default) ? TimeSpan.FromMinutes(5) : noteStreamConfig.OperationTimeout;
    } // SetNoteStreamAPIHttpClientDefaults
}
