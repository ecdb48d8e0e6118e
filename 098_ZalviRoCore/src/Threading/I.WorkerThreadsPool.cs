/*
 * A pool hands out access to a worker thread given a delay, and takes threads back.
 */
namespace ZalviRo.Core.Threading
{
    public interface IWorkerThreadsPool<T> where T : WorkerThread
    {
        #region Interface

        WorkerThreadAccess<T> GetThread(int delayInMilliSeconds);
        
        void ReleaseThread(T workerThread);

        #endregion
    }
}
