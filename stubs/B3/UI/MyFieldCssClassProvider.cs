// Stand-in for the B3 framework (the maker's UI components, which no registry serves): the CSS
// classes an edited form field gets.
using Microsoft.AspNetCore.Components.Forms;

namespace B3.UI.Components.Basic.InputComponents;

/// <summary>Bootstrap's is-valid / is-invalid on fields the user changed; nothing on the others.</summary>
public class MyFieldCssClassProvider : FieldCssClassProvider
{
    public override string GetFieldCssClass(EditContext editContext, in FieldIdentifier fieldIdentifier)
    {
        if (!editContext.IsModified(fieldIdentifier)) return string.Empty;
        return editContext.GetValidationMessages(fieldIdentifier).Any() ? "is-invalid" : "is-valid";
    }
}
