global using TELTATRO.Common.SessionState;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Web;
global using System.Net.Http.Json;
global using System.Runtime.CompilerServices;


namespace NS.UI.Components
{
    /// <summary>
    /// Holds no members of its own; the global using directives above it apply across the whole
    /// assembly.
    /// </summary>
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
