/*
 * Declares the handler types for waiting on an action and for an action completing on a worker
 * thread.
 */
namespace ZalviRo.Core.Threading
{
    public delegate void WaitingForActionToBeCompletedEventHandler(object sender, WaitForActionToBeCompletedEventsArg args);
    public delegate void WorkerThreadActionCompletedEventHandler(object sender, WorkerThreadActionPerformedArgs args);
}
