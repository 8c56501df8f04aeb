/*
 * Lets components queue a re-render and yield so the render can run.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace GALVETIX.Core.UI
{
    public class NSComponentBase : ComponentBase
    {
        public async Task UpdateUI()
        {
            StateHasChanged();
            // Returns control so the queued render can happen before the caller continues.
            await Task.Yield();

        }
    }
}
