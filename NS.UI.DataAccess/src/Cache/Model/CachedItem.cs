/*
 * IndexedDB row shape keyed by Id that holds an item's type name and its data as a string, along
 * with created and updated times.
 */
using DnetIndexedDb;

namespace NS.UI.DataAccess.Cache.Model;

    public sealed class CachedItem
    {
        [IndexDbKey]
        public string Id { get; set; }
        [IndexDbIndex] 
        public string ItemType { get; set; }
        [IndexDbIndex] 
        public string ItemData { get; set; }
        [IndexDbIndex]
        public DateTime DateCreated { get; set; }
        [IndexDbIndex]
        public DateTime DateUpdated { get; set; }
    }
