// Stands in for Syncfusion.Blazor's dialog parts (not served by any registry): DialogEvents and DialogTemplates
// render nothing themselves; they hand their parameters to the SfDialog they sit in.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Popups;

public class DialogEvents : ComponentBase
{
    [CascadingParameter] private SfDialog? Dialog { get; set; }

    /// <summary>Raised after the close icon or Escape has hidden the dialog (not by HideAsync).</summary>
    [Parameter] public EventCallback OnClose { get; set; }

    protected override void OnInitialized() =>
        (Dialog ?? throw new InvalidOperationException("DialogEvents must be placed inside an SfDialog.")).Register(this);
}

public class DialogTemplates : ComponentBase
{
    [CascadingParameter] private SfDialog? Dialog { get; set; }

    [Parameter] public RenderFragment? Header { get; set; }
    [Parameter] public RenderFragment? Content { get; set; }
    [Parameter] public RenderFragment? FooterTemplate { get; set; }

    protected override void OnInitialized() =>
        (Dialog ?? throw new InvalidOperationException("DialogTemplates must be placed inside an SfDialog.")).Register(this);
}
