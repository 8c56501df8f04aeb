/*
 * Toggles a checklist item's checked state from a change event and saves the whole checklist
 * through the injected commands.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NS.Core.Model;
using NS.UI.DataAccess.Commands;
using Syncfusion.Blazor.Buttons;

namespace NS.UI.Components
{
    public partial class EditChecklist : ComponentBase
    {
        [Inject] private IChecklistCommands ChecklistCommands { get; set; }
        [EditorRequired, Parameter] public String TenantCode { get; set; }
        [Parameter] public Checklist TheChecklist { get; set; }

        private async Task OnCheckChange(ChangeEventArgs arg, ChecklistItem item)
        {
            // Without a checklist nothing is changed or saved.
            if (TheChecklist == null)
            {
                return;
            }

            var changeValue = arg.Value;
            // The cast throws if the event value is not a Boolean, for example null.
            item.IsChecked = (Boolean)changeValue;

            // The item was changed in place, so the upserted checklist carries the new state
            // before the re-render.
            await ChecklistCommands.Upsert(TenantCode, TheChecklist);
            StateHasChanged();
        }
    }
}
