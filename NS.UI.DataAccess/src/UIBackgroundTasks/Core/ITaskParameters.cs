/*
 * Values each background task's parameters expose: the task name and the name of a completion
 * callback.
 */
namespace NS.UI.DataAccess.UIBackgroundTasks.Core;

    public interface ITaskParameters
    {
        string TaskCompletedComponentBusCallbackName { get; }
        string TaskName { get; }
    }
