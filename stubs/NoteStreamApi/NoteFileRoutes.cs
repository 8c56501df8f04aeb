// Part of the stand-in for the NoteStream API server (which can't be had here): file uploads, with a
// thumbnail made by the domain's ImageSizing for images, and the URLs that serve them. No API key here:
// the client posts these with a plain HttpClient.
using Microsoft.AspNetCore.StaticFiles;
using NS.Core.Domain.Services.ImageProcessing;
using SkiaSharp;

namespace NoteStreamApi;

public static class NoteFileRoutes
{
    private static readonly FileExtensionContentTypeProvider ContentTypes = new();

    private static string ContentTypeOf(string fileName)
        => ContentTypes.TryGetContentType(fileName, out var contentType) ? contentType : "application/octet-stream";

    /// <summary>The client reads failures only from an "error" key.</summary>
    private static IResult Error(string message) => Json.Send(new { error = message }, StatusCodes.Status400BadRequest);

    public static void MapNoteFileRoutes(this IEndpointRouteBuilder app)
    {
        app.MapPost("NoteFile/AddingThumbnail/{**path}", async (string? path, HttpRequest request, NoteFileStore files) =>
        {
            var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["file"] : null;
            if (file == null || file.Length == 0) return Error("No file was posted: send it as the multipart form field 'file'.");
            var fileName = Path.GetFileName(file.FileName);
            if (string.IsNullOrWhiteSpace(fileName)) return Error("The posted file has no name.");

            var folder = string.Join('/', (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries));
            string Key(string name) => folder.Length == 0 ? name : $"{folder}/{name}";
            string Url(string key) => $"{request.Scheme}://{request.Host}{request.PathBase}/NoteFile/files/"
                                      + string.Join('/', key.Split('/').Select(Uri.EscapeDataString));

            using var memory = new MemoryStream();
            await file.CopyToAsync(memory);
            var bytes = memory.ToArray();
            var contentType = ContentTypeOf(fileName);

            string thumbnailName = null;
            byte[] thumbnail = null;
            if (MimeTypeMapping.ImageContentTypes.Contains(contentType))
            {
                var extension = Path.GetExtension(fileName);
                try
                {
                    using var resized = ImageSizing.ResizeImage(new MemoryStream(bytes), extension, ImageSizing.ThumbnailMaxWidth);
                    thumbnail = ((MemoryStream)resized).ToArray();
                }
                catch (Exception ex)
                {
                    return Error($"'{fileName}' could not be read as an image ({ex.GetType().Name}).");
                }
                // ImageSizing writes what Skia can't encode (a GIF) as PNG.
                var thumbnailExtension = MimeTypeMapping.GetSkiaSharpImageFormatFromExtension(extension) switch
                {
                    SKEncodedImageFormat.Jpeg => extension,
                    SKEncodedImageFormat.Webp => ".webp",
                    _ => ".png"
                };
                thumbnailName = $"{Path.GetFileNameWithoutExtension(fileName)}_thumb{thumbnailExtension}";
            }

            files.Save(Key(fileName), bytes, contentType);
            if (thumbnail != null) files.Save(Key(thumbnailName), thumbnail, ContentTypeOf(thumbnailName));
            return Json.Send(new
            {
                FileName = fileName,
                FileLocatedAtURL = Url(Key(fileName)),
                ThumbnailFileName = thumbnailName,
                ThumbnailLocatedAtURL = thumbnailName == null ? null : Url(Key(thumbnailName))
            });
        });

        app.MapGet("NoteFile/files/{**key}", (string key, NoteFileStore files)
            => files.TryGet(key ?? "", out var file) ? Results.File(file.Bytes, file.ContentType) : Results.NotFound());
    }
}
