/*
 * Exposes two browser connectivity probes from a script shipped as this assembly's static content.
 * Each awaits the same-named script function through the inherited _module and returns its
 * boolean.
 */
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace NS.UI.Components.JSModules
{
    internal class OfflineDetectorJsModule : JsModule
    {
        /// <summary>
        /// The path is built from the assembly's own name, so it follows any rename of the
        /// assembly.
        /// </summary>
        public override string ModulePath => $"./_content/{typeof(OfflineDetectorJsModule).Assembly.GetName().Name}/offlineDetector.js";

        public OfflineDetectorJsModule(IJSRuntime jsRuntime) : base(jsRuntime)
        {
        }

        public async ValueTask<bool> TestIfOffline()
        {
            return await _module.InvokeAsync<bool>("TestIfOffline");
        }

        public async ValueTask<bool> TestIfOnline()
        {
            return await _module.InvokeAsync<bool>("TestIfOnline");
        }
    }
}
