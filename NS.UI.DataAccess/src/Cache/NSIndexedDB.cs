/*
 * Gives the IndexedDB interop a type of its own, so options and injection bind to it.
 */
using DnetIndexedDb;
using Microsoft.JSInterop;

namespace NS.UI.DataAccess.Cache
{
    public class NSIndexedDb : IndexedDbInterop
    {
        public NSIndexedDb(IJSRuntime jsRuntime, IndexedDbOptions<NSIndexedDb> options) :
               base(jsRuntime, options)
        { }
    }
}
