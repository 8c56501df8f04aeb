using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace GALVETIX.UI.Components.JSModules;

/// <summary>
/// Wraps the <c>MarkAsDialogAutofocus</c> and <c>WirePlainTextPaste</c> functions of <c>noteEditorFocus.js</c>.
/// </summary>
class NoteEditorFocusJsModule : JsModule
{
    /// <summary>
    /// The path follows the Razor class library static asset form, so it must match the library's
    /// assembly name.
    /// </summary>
    public override string ModulePath => "./_content/GALVETIX.UI.Components/noteEditorFocus.js";

    public NoteEditorFocusJsModule(IJSRuntime jsRuntime) : base(jsRuntime)
    {
    }

    /// <summary>
    /// Calls the script's <c>MarkAsDialogAutofocus</c> function for the given editor.
    /// </summary>
    public async ValueTask<bool> MarkAsDialogAutofocus(string editorID)
    {
        // The bool comes from the script's return value; InvokeAsync fails if _module is not yet
        // loaded or the script returns something that cannot convert to bool.
        return await _module.InvokeAsync<bool>("MarkAsDialogAutofocus", editorID);
    }

    /// <summary>
    /// Calls the script's <c>WirePlainTextPaste</c> function for the given editor.
    /// </summary>
    public async ValueTask<bool> WirePlainTextPaste(string editorID)
    {
        return await _module.InvokeAsync<bool>("WirePlainTextPaste", editorID);
    }
}
