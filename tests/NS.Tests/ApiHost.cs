/*
 * Runs the API program from Program.cs on a real loopback socket, so client services built by the
 * tests can reach it over HTTP, and shares that one host across every test class in the ApiHost
 * collection. ClientServices registers a client's configuration, loggers, connection detector and
 * data access against the host's Url. SetOnline moves such a client between its online and offline
 * paths.
 */
using System.Net;
using B3.Common.Logging;
using B3.Common.SimpleLogging.Console;
using Blazor.ConnectionStatusDetector;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NS.UI.DataAccess.Extensions;

namespace NS.Tests;

/// <summary>The NoteStream API stand-in on 127.0.0.1, on a free port, for the whole test run.</summary>
public sealed class ApiHost : WebApplicationFactory<Program>
{
    /// <summary>
    /// Clients built by AddNoteClient send this tenant and key. Requests get past the API's filter
    /// only if the host's TenantCodes lists this tenant and its APIKey matches this key, or if the
    /// key check is disabled.
    /// </summary>
    public const string Tenant = "demo";
    public const string APIKey = "ns-local-dev-key";

    public ApiHost()
    {
        // Port 0 lets the operating system pick a free port; the port it chose is read back
        // through Url.
        UseKestrel(o => o.Listen(IPAddress.Loopback, 0));
        // Started here, so the server and its addresses exist before any test reads Url or
        // Services.
        StartServer();
    }

    public string Url => Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/";
}

/// <summary>
/// xUnit builds one ApiHost for every class marked [Collection(nameof(ApiHost))] and does not run
/// those classes in parallel with each other.
/// </summary>
[CollectionDefinition(nameof(ApiHost))]
public sealed class ApiHostCollection : ICollectionFixture<ApiHost> { }

public static class ClientServices
{
    /// <summary>The client's services, registered as the program registers them.</summary>
    public static IServiceCollection AddNoteClient(this IServiceCollection services, string apiUrl, string apiKey = ApiHost.APIKey)
    {
        // apiKey is a parameter, so a test can build a client that sends a key other than the
        // host's.
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["NoteClientAppConfiguration:NoteStreamAPIURL"] = apiUrl,
            ["NoteClientAppConfiguration:APIKey"] = apiKey
        }).Build());
        services.AddSingleton<ConsoleEventLogger>();
        // One ConsoleEventLogger instance serves both logger interfaces.
        services.AddSingleton<IErrorLogger>(sp => sp.GetRequiredService<ConsoleEventLogger>());
        services.AddSingleton<IEventLogger>(sp => sp.GetRequiredService<ConsoleEventLogger>());
        services.AddConnectionStatusDetector();
        // Data access is set up for the single test tenant, with site marks enabled.
        services.AddNoteStreamDataAccess(supportSiteMarks: true, [ApiHost.Tenant]);
        return services;
    }

    /// <summary>
    /// Raises the detector's status change directly, so a test can take the client offline while
    /// the host keeps running.
    /// </summary>
    public static void SetOnline(this IServiceProvider services, bool isOnline)
        => services.GetRequiredService<ConnectionStatusDetectorService>().OnStatusChanged(isOnline);
}
