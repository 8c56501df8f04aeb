/*
 * Result of a file upload: where it landed and whether it succeeded.
 */
namespace NS.Core.Domain.NoteStream.Events
{
    public class FileUploaded
    {
        public string LocatedAtURL { get; set; }

        public bool WasSuccessfullyUploaded { get; set; }

        public FileUploaded()
        {
        }
    }
}
