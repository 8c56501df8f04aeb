/*
 * Upload request: inherits a Syncfusion file manager entry's fields and adds the uploaded form
 * files.
 */
#region

using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Syncfusion.Blazor.FileManager;

#endregion

namespace GALVETIX.API.Core.Model;

public sealed class UploadFileManagerFileRequest : FileManagerDirectoryContent
{
    public IList<IFormFile> UploadFiles { get; set; }
}
