/*
 * Calls two functions of the note editor focus script for an editor ID and returns the bool each
 * one reports.
 */
using Microsoft.JSInterop;

namespace GALVETIX.UI.Components.JSModules;

internal class NoteEditorFocusJsModule : JsModule
{
    public override string ModulePath => "./_content/NS.UI.Components/noteEditorFocus.js";

    public NoteEditorFocusJsModule(IJSRuntime jsRuntime) : base(jsRuntime)
    {
    }

    /// <summary>
    /// Uses _module as is, so LoadJsModule must have completed first.
    /// </summary>
    public async ValueTask<bool> MarkAsDialogAutofocus(string editorID)
    {
        var focused = await _module.InvokeAsync<bool>("MarkAsDialogAutofocus", editorID);
        return focused;
    }

    public async ValueTask<bool> WirePlainTextPaste(string editorID)
    {
        var attached = await _module.InvokeAsync<bool>("WirePlainTextPaste", editorID);
        return attached;
    }
}
