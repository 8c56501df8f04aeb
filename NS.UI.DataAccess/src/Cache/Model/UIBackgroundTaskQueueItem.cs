/*
 * IndexedDB row for a background task, with an auto-incremented ID, the task name, its parameters
 * as a JSON string and a creation time.
 */
using DnetIndexedDb;

namespace NS.UI.DataAccess.Cache.Model;

    public sealed class UIBackgroundTaskQueueItem
    {
        [IndexDbKey(AutoIncrement = true)]
        public int ID { get; set; }
        [IndexDbIndex]
        public string TaskName { get; set; }
        [IndexDbIndex]
        public string TaskParametersJSON { get; set; }
        [IndexDbIndex]
        public DateTime DateCreated { get; set; }
    }
