/*
 * Runs TQ parsing and execution on pooled Java worker threads rather than on the caller's thread.
 * Parse borrows a thread from one static pool of up to 50 threads shared by every instance,
 * submits ParseAction, and then stores the query. Execute borrows a thread and submits
 * ExecuteAction, which parses the stored query again before executing it against the file, so
 * Parse has to be called first. Stop, the ASP.NET hosting shutdown callback, disposes the shared
 * pool and deletes the main Java environment.
 */
using System;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query;
using ZalviRo.Core.Threading;

namespace ZalviRo.DVWeb.Java.Threading
{
    class Helper: IHelper, IDisposable, System.Web.Hosting.IRegisteredObject
    {
        /// <summary>
        /// Query from the last successful Parse; Execute replays it so that whichever pooled thread
        /// runs Execute has parsed it on its own helper.
        /// </summary>
        private String tq;

        static Helper() {
            // Runs once per process; the setter is private and set only here, so after Cleanup or
            // Stop every instance keeps the disposed pool.
            JavaWorkerThreadsPool = new JavaWorkerThreadsPool(50) { CreateBackgroundsThreads = true };
        }

        public Helper()
        {
        }

        public static JavaWorkerThreadsPool JavaWorkerThreadsPool
        {
            get;
            private set;
        }

        /// <summary>
        /// Disposes the static pool, so it affects every instance, not just this one.
        /// </summary>
        public void Cleanup() {
            if (JavaWorkerThreadsPool != null)
            {
                JavaWorkerThreadsPool.Dispose();
            }
        }

        class ParseActionParameters : WorkerThreadActionParameters
        {
            public String tq
            {
                get;
                set;
            }

        }

        class ExecuteActionParameters : WorkerThreadActionParameters
        {

            public String tq
            {
                get;
                set;
            }

            public String file
            {
                get;
                set;
            }

            public String result
            {
                get;
                set;
            }

        }

        void ParseAction(WorkerThreadActionParameters parameters)
        {
            var args = parameters as ParseActionParameters;
            var thread = parameters.WorkerThread as JavaWorkerThread;
            thread.Parse(args.tq);
        }

        void ExecuteAction(WorkerThreadActionParameters parameters)
        {
            var args = parameters as ExecuteActionParameters;
            var thread = parameters.WorkerThread as JavaWorkerThread;
            // JavaWorkerThread.Execute throws unless this thread's helper was created, and only
            // Parse creates it, so the query is parsed again here first.
            thread.Parse(args.tq);
            args.result = thread.Execute(args.file);
        }

        public String Execute(String file)
        {

            using (var t = JavaWorkerThreadsPool.GetThread())
            {
                var thread = t.WorkerThread;
                var parameters = new ExecuteActionParameters { tq = this.tq, file = file };
                thread.Submit(true, ExecuteAction, parameters);
                // Filled in by ExecuteAction through the same parameters object.
                return parameters.result;
            }
        }

        public void Parse(String tq)
        {
            using (var t = JavaWorkerThreadsPool.GetThread())
            {
                var thread = t.WorkerThread;
                var parameters = new ParseActionParameters { tq = tq };
                thread.Submit(true, ParseAction, parameters);
                
            }
            // Set after the worker parse, so a query whose parse throws never replaces the
            // previous one.
            this.tq = tq;
        }

        public void Dispose()
        {
        }




        bool unregistered = false;
        public void Stop(bool immediate)
        {
            lock (this)
            {
                // The flag, checked under the lock, makes Stop run its shutdown only once; later
                // calls do nothing.
                if (!unregistered)
                {
                    unregistered = true;
                    Core.Win32.Kernel.OutputDebugString("ZalviRo.DVWeb.Java.Threading.Helper::IRegisteredObjected.Stop()" + Environment.NewLine);
                    if (JavaWorkerThreadsPool != null)
                    {
                        JavaWorkerThreadsPool.Dispose();
                    }
                    ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Helper.DeleteMainJavaEnv();
                    System.Web.Hosting.HostingEnvironment.UnregisterObject(this);
                }
            }
        }
    }
}
