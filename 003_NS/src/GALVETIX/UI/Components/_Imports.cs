using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using GALVETIX.UI.Components;
using GALVETIX.UI.Components.Model;
using GALVETIX.UI.Components.SessionState;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.RichTextEditor;

#pragma warning disable 1591

namespace GALVETIX.UI.Components
{
    /// <summary>
    /// Holds the namespace imports shared by the components; the class itself has no behaviour.
    /// </summary>
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
