/*
 * Holds the tenant code and the notable-thing view model for a queued upsert task. TaskName is
 * fixed as upsert-notable-thing. TaskName and the callback name are get-only properties computed
 * from constant strings, so they cannot be set.
 */
using B3.Common.OtherExtensions;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.UIBackgroundTasks.Core;

namespace NS.UI.DataAccess.UIBackgroundTasks.Tasks;

public sealed class UpsertNotableThingTaskParameters: ITaskParameters
{
    public string TaskCompletedComponentBusCallbackName => "todo";
    public string TaskName => "upsert-notable-thing";
    public string TenantCode { get; set; }
    public NoteThingViewModel NoteThingViewModel { get; set; }
    
    
    public UpsertNotableThingTaskParameters()
    {
        
    }
    
    public UpsertNotableThingTaskParameters(string tenantCode, NoteThingViewModel noteThingViewModel)
    {
        TenantCode = tenantCode;
        NoteThingViewModel = noteThingViewModel;
    }
}
