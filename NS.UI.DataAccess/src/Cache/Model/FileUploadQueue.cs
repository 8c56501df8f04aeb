/*
 * Record for a file, keeping its name, type and Base64 content, each marked as an indexed field.
 */
using DnetIndexedDb;

namespace NS.UI.DataAccess.Cache.Model
{
    public class FileUploadQueue
    {
        /// <summary>
        /// The database assigns ID on insert by auto-increment.
        /// </summary>
        [IndexDbKey(AutoIncrement = true)]
        public int ID { get; set; }
        [IndexDbIndex]
        public string FileName { get; set; }
        [IndexDbIndex]
        public string FileType { get; set; }
        [IndexDbIndex]
        public string FileStringBase64 { get; set; }
    }
}
