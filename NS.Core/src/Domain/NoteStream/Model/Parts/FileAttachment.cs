/*
 * File linked to a note, described by name, content type and relative path, with optional absolute
 * URL and thumbnail fields.
 */
namespace NS.Core.Domain.NoteStream.Model.Parts
{
    public class FileAttachment
    {
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public string RelativeFilePath { get; set; }

        public string AbsoluteFileURL { get; set; }

        public string ThumbnailFileName { get; set; }

        public string ThumbnailRelativeFilePath { get; set; }

        public string ThumbnailAbsoluteFileURL { get; set; }

        /// <summary>
        /// Sets only the three core fields; the absolute URL and all thumbnail fields stay null
        /// until assigned.
        /// </summary>
        public FileAttachment(string fileName, string contentType, string relativeFilePath)
        {
            FileName = fileName;
            ContentType = contentType;
            RelativeFilePath = relativeFilePath;
        }

        public FileAttachment()
        {
        }
    }
}
