/*
 * Declares worker-thread list contracts: a read-only one for counts, and a mutable one that takes,
 * forgets, reinserts or deletes threads at the front.
 */
namespace ZalviRo.Core.Threading
{
    public interface IWorkerThreadsListRO <T> where T : WorkerThread
    {
        int GetAvailableThreadsCount();
        int GetActiveThreadsCount();
        int GetKnownThreadsCount();
    }
    public interface IWorkerThreadsList <T> : IWorkerThreadsListRO <T> where T : WorkerThread
    {
        T GetAndRemoveFirst();

        T GetAndForgetFirst();
        void InsertFirst (T workerThread);
        void DeleteAllThreads();
    }
}
