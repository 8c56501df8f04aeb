/*
 * Holds what a background task needs to replay one domain command: the tenant code, the command's
 * runtime full type name as the task name, and the command serialized as JSON. The parameterless
 * constructor leaves every property null.
 */
using B3.Common.OtherExtensions;
using B3.CQRS.Core.Base;
using NS.UI.DataAccess.UIBackgroundTasks.Core;

namespace NS.UI.DataAccess.UIBackgroundTasks.Tasks;

public sealed class DomainCommandTaskParameters: ITaskParameters
{
    public string TenantCode { get; set; }
    public string TaskCompletedComponentBusCallbackName { get; set; }
    public string TaskName { get; set; }
    public string DomainCommandJSON { get; set; }
    
    public DomainCommandTaskParameters()
    {
        
    }
    
    public DomainCommandTaskParameters(string tenantCode, DomainCommand command)
    {
        TaskName = command.GetType().FullName;
        DomainCommandJSON = command.ToJson();
        TenantCode = tenantCode;
    }
}
