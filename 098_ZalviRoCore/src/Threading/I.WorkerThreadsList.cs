/*
 * A read-only view counts available, active and known worker threads; the full list adds taking
 * the first thread, removed or forgotten, putting one back first, and deleting all.
 */
namespace ZalviRo.Core.Threading
{
    public interface IWorkerThreadsListRO<T> where T : WorkerThread
    {
        #region Interface
        int GetAvailableThreadsCount();
        int GetActiveThreadsCount();
        int GetKnownThreadsCount();
        #endregion
    }

    public interface IWorkerThreadsList<T> : IWorkerThreadsListRO<T> where T : WorkerThread
    {
        #region Interface

        T GetAndRemoveFirst();

        T GetAndForgetFirst();

        void InsertFirst(T workerThread);

        void DeleteAllThreads();

        #endregion
    }
}
