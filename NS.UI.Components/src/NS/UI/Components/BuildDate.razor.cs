/*
 * Holds a fixed version label and an injected NavigationManager for this component's markup.
 */
using Microsoft.AspNetCore.Components;

namespace NS.UI.Components
{
    public partial class BuildDate : ComponentBase
    {
        private String _buildInfo = "v0.9.8t";
        [Inject] private NavigationManager NavigationManager { get; set; }
    }
}
