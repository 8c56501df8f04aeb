/*
 * Keeps a queue of UI background tasks in the NSIndexedDb store. QueueTask adds one item carrying
 * the task name, its JSON parameters and a UTC creation time. PopPendingTask reads and then
 * deletes the item with the smallest key. Both first open the database and do nothing when the
 * open call returns a negative value.
 */
using B3.Common.OtherExtensions;
using NS.UI.DataAccess.Cache;
using NS.UI.DataAccess.Cache.Model;

namespace NS.UI.DataAccess.UIBackgroundTasks.Core;

public static class UIBackgroundTaskManager
{
    public static async Task QueueTask(NSIndexedDb store,
        ITaskParameters taskParameters)
    {
        if (await store.OpenIndexedDb() >= 0)
        {
            await store.AddItems(new List<UIBackgroundTaskQueueItem>
            {
                new UIBackgroundTaskQueueItem()
                {
                    DateCreated = DateTime.UtcNow,
                    TaskName = taskParameters.TaskName,
                    TaskParametersJSON = taskParameters.ToJson()
                }
            });
        }
    }

    private static async Task OpenIndexDb(NSIndexedDb store, Func<Task> onOpen, Func<Task> onFailedToOpen = null)
    {
        if (await store.OpenIndexedDb() >= 0)
        {
            await onOpen();
        }
        else if (onFailedToOpen != null)
        {
            await onFailedToOpen();
        }
    }

    public static async Task<UIBackgroundTaskQueueItem> PopPendingTask(NSIndexedDb store)
    {
        if (await store.OpenIndexedDb() >= 0)
        {
            var minID = await store.GetMinKey<int, UIBackgroundTaskQueueItem>();

            // Only a positive minimum key counts as a pending item; otherwise the method returns
            // null.
            if (minID > 0)
            {
                var queueItem = await store.GetByKey<int, UIBackgroundTaskQueueItem>(minID);

                // The item is read before it is deleted, so the caller still receives it after it
                // has left the store.
                await store.DeleteByKey<int, UIBackgroundTaskQueueItem>(minID);

                return queueItem;
            }
        }

        return null;
    }
}
