/*
 * Handler signature for a worker thread's action-completed notification.
 */
using System.Security.Permissions;

namespace ZalviRo.Core.Threading
{
    public delegate void WorkerThreadActionCompletedEventHandler(object sender, WorkerThreadActionPerformedArgs args);
}
