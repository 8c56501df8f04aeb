/*
 * Base component whose UpdateUI requests a re-render, then yields so the caller resumes
 * asynchronously.
 */
using Microsoft.AspNetCore.Components;

namespace NS.UI.Components;

public class NSComponentBase : ComponentBase
{
   public async Task UpdateUI()
   {
      StateHasChanged();
      await Task.Yield();
   }
}
