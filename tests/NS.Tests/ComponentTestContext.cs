/*
 * Base class for bUnit component tests. It registers the client's services pointed at the shared
 * ApiHost, along with the UI-side services that components inject and an anonymous sign-in state.
 * It also supplies a PNG generator for upload tests and a polling assertion for state that settles
 * asynchronously.
 */
using B3.Common.SessionState;
using BlazorComponentBus;
using BlazorCurrentDevice;
using Bunit;
using KristofferStrube.Blazor.FileSystemAccess;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using NS.UI.Components.SessionState;
using SignIn;
using SkiaSharp;
using Syncfusion.Blazor;

namespace NS.Tests;

/// <summary>A bUnit context with the client's services registered as the program registers them.</summary>
public abstract class ComponentTestContext : BunitContext
{
    protected const string Tenant = ApiHost.Tenant;
    protected readonly ApiHost Api;

    protected ComponentTestContext(ApiHost api)
    {
        Api = api;
        // Loose mode answers JS calls that no test has set up with default values instead of
        // failing the test.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddNoteClient(api.Url);
        Services.AddScoped<IUserSessionState, BlazorWASMUserSessionState>();
        Services.AddSyncfusionBlazor();
        Services.AddBlazorCurrentDevice();
        Services.AddFileSystemAccessService();
        Services.AddScoped<ComponentBus>();
        // Every rendered component sees a user who is not signed in.
        Services.AddScoped<AuthenticationStateProvider, AnonymousAuthenticationStateProvider>();
    }

    protected T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    protected static byte[] Png(int width = 60, int height = 40)
    {
        // Noise, so the file is larger than the multipart headers around it.
        using var bitmap = new SKBitmap(width, height);
        // The fixed seed 1 makes every call with the same size return the same bytes.
        var random = new Random(1);
        for (var x = 0; x < width; x++)
        for (var y = 0; y < height; y++)
            bitmap.SetPixel(x, y, new SKColor((uint)random.Next() | 0xFF000000));
        using var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }

    /// <summary>Polls an async condition for up to 15 seconds.</summary>
    protected static async Task Eventually(Func<Task<bool>> condition)
    {
        // Up to 150 tries 100 ms apart, which is the 15 seconds. The loop stops at the first true
        // result, and the last check runs the condition once more, so a timeout fails through
        // Assert.True.
        for (var i = 0; i < 150 && !await condition(); i++) await Task.Delay(100);
        Assert.True(await condition());
    }
}
