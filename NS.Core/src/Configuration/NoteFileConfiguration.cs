/*
 * Carries two strings: a blob storage connection string and an attachment container name.
 */
namespace NS.Core.Configuration;

public class NoteFileConfiguration
{
    public string NoteFileAzureBlobStorageConnectionString { get; set; }
    public string NoteFileAttachmentAzureBlobContainerName { get; set; }
}
