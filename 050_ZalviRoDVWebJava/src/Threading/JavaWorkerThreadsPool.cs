/*
 * A pool of JavaWorkerThread whose parameterless GetThread passes the base GetThread a wait that
 * can be set and is 60000 milliseconds by default.
 */
using ZalviRo.Core.Threading;

namespace ZalviRo.DVWeb.Java.Threading
{
    class JavaWorkerThreadsPool: WorkerThreadsPool<JavaWorkerThread>
    {
        public JavaWorkerThreadsPool(int maxThreads): base(maxThreads)
        {
            DelayGetThreadInMilliseconds = 60000;
        }

        public int DelayGetThreadInMilliseconds
        {
            get;
            set;
        }

        public WorkerThreadAccess<JavaWorkerThread> GetThread()
        {
            return base.GetThread(DelayGetThreadInMilliseconds);
        }

    }
}
