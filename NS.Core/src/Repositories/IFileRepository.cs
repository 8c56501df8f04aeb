/*
 * Declares file storage in which both upload methods return a FileUploaded event, while
 * GetFileURLFor builds a URL synchronously from name, tenant, list and record.
 */
using NS.Core.Domain.NoteStream.Events;

namespace NS.Core.Repositories;

public interface IFileRepository
{
    Task<FileUploaded> UploadFile(string fileName, string tenantCode, string dataListName,
        string relatedRecordFriendlyID, byte[] contentBytes, string contentType);

    string GetFileURLFor(string fileName, string tenantCode, string dataListName, string relatedRecordFriendlyID);
    /// <summary>
    /// Unlike UploadFile, the related list name and record ID are optional here.
    /// </summary>
    Task<FileUploaded> UploadFileV2(string fileName, string tenantCode, byte[] fileContents, string contentType,
        string? relatedRecordDataListName = null, string? relatedRecordFriendlyID = null);
}
