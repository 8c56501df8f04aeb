using SkiaSharp;

namespace NS.Core.Domain.Services.ImageProcessing
{
    public static class MimeTypeMapping
    {
        /// <summary>
        /// The image types the note forms resize before upload.
        /// </summary>
        public static readonly string[] ImageContentTypes = ["image/png", "image/jpeg", "image/gif", "image/webp"];

        /// <summary>
        /// Skia encodes PNG, JPEG and WebP; any other extension is written as PNG.
        /// </summary>
        public static SKEncodedImageFormat GetSkiaSharpImageFormatFromExtension(string extension)
            => extension?.TrimStart('.').ToLowerInvariant() switch
            {
                "jpg" or "jpeg" => SKEncodedImageFormat.Jpeg,
                "webp" => SKEncodedImageFormat.Webp,
                _ => SKEncodedImageFormat.Png
            };
    }
}
