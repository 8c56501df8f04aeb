/*
 * Scales an image to a fixed width while keeping its aspect ratio, then re-encodes it at quality
 * 50 in the format named by the extension and returns a new in-memory stream that the caller owns
 * and must dispose.
 */
using System.IO;
using SkiaSharp;

namespace NS.Core.Domain.Services.ImageProcessing
{
    internal static class ImageSizing
    {
        public const int ThumbnailMaxWidth = 250;

        public static Stream ResizeImage(Stream imgStream, string extension, int maxWidth)
        {
            using var original = SKBitmap.Decode(imgStream);
            // Height is scaled by the same ratio as the width and truncated; a 1000x600 image at
            // maxWidth 250 gives 600 * 0.25 = 150.
            int newHeight = (int)(original.Height * ((double)maxWidth / (double)original.Width));
            // Width is always maxWidth, so an image narrower than maxWidth is enlarged.
            int newWidth = maxWidth;

            using var resizedBitmap = original.Resize(new SKImageInfo(newWidth, newHeight), SKFilterQuality.Low);
            using var image = SKImage.FromBitmap(resizedBitmap);
            using var data = image.Encode(MimeTypeMapping.GetSkiaSharpImageFormatFromExtension(extension), 50);
            var resizedStream = new MemoryStream();
            data.SaveTo(resizedStream);
            // Rewinds so the caller reads from the start without seeking first.
            resizedStream.Seek(0, SeekOrigin.Begin);

            return resizedStream;
        }
    }
}
