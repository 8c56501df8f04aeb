/*
 * Typed IndexedDB interop whose JS runtime and options pass unchanged to the base class.
 */
using DnetIndexedDb;
using Microsoft.JSInterop;

namespace NS.UI.DataAccess.Cache;

public class GridColumnDataIndexedDb : IndexedDbInterop
{
    public GridColumnDataIndexedDb(IJSRuntime jsRuntime, IndexedDbOptions<GridColumnDataIndexedDb> options) : base(jsRuntime, options)
    {
    }
}
