// Stand-in for KristofferStrube.Blazor.FileSystemAccess (not served by any registry): the browser's
// File System Access API service. The project only disposes it, so it holds nothing to release.
using Microsoft.Extensions.DependencyInjection;

namespace KristofferStrube.Blazor.FileSystemAccess;

public interface IFileSystemAccessService : IAsyncDisposable
{
}

public sealed class FileSystemAccessService : IFileSystemAccessService, IDisposable
{
    public ValueTask DisposeAsync() => ValueTask.CompletedTask;

    public void Dispose() { }
}

public static class FileSystemAccessServiceCollectionExtensions
{
    public static IServiceCollection AddFileSystemAccessService(this IServiceCollection services)
        => services.AddScoped<IFileSystemAccessService, FileSystemAccessService>();
}
