/*
 * Defines a pool that hands out threads after a delay and takes them back.
 */
namespace ZalviRo.Core.Threading
{
    public interface IWorkerThreadsPool <T> where T : WorkerThread
    {
        WorkerThreadAccess <T> GetThread(int delayInMilliSeconds);
        void ReleaseThread(T workerThread);
    }
}
