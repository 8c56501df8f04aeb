/*
 * Request body carrying an array of Syncfusion file manager entries to download.
 */
#region

using Syncfusion.Blazor.FileManager;

#endregion

namespace GALVETIX.API.Core.Model;

public class DownloadFileManagerFileRequest
{
    public FileManagerDirectoryContent[] Data { get; set; }
}
