/*
 * Builds and starts the WebAssembly client. It registers the data services with site marks on and
 * the tenant codes read from configuration, plus session state, logging, the UI services and an
 * anonymous sign-in state. It then starts connection watching and runs the host.
 */
using B3.Common.Logging;
using B3.Common.SessionState;
using B3.Common.SimpleLogging.Console;
using Blazor.ConnectionStatusDetector;
using BlazorComponentBus;
using BlazorCurrentDevice;
using KristofferStrube.Blazor.FileSystemAccess;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using NS.App;
using NS.UI.Components.SessionState;
using NS.UI.DataAccess.Extensions;
using SignIn;
using Syncfusion.Blazor;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

var services = builder.Services;
services.AddNoteStreamDataAccess(supportSiteMarks: true, builder.Configuration.GetSection("TenantCodes").Get<string[]>());
services.AddScoped<IUserSessionState, BlazorWASMUserSessionState>();
services.AddSingleton<ConsoleEventLogger>();
// Both logger interfaces resolve the concrete singleton above, so error and event logs share one
// ConsoleEventLogger instance.
services.AddSingleton<IErrorLogger>(sp => sp.GetRequiredService<ConsoleEventLogger>());
services.AddSingleton<IEventLogger>(sp => sp.GetRequiredService<ConsoleEventLogger>());
services.AddConnectionStatusDetector();
services.AddSyncfusionBlazor();
services.AddBlazorCurrentDevice();
services.AddScoped<ComponentBus>();
services.AddFileSystemAccessService();
services.AddScoped<AuthenticationStateProvider, AnonymousAuthenticationStateProvider>();

var host = builder.Build();
// This is awaited before RunAsync, so the detector has started before the root component renders.
await host.Services.GetRequiredService<ConnectionStatusDetectorService>().StartAsync();
await host.RunAsync();
