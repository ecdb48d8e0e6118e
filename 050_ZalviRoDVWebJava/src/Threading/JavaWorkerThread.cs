/*
 * A pooled worker thread that keeps its own IHelper, created on the first Parse and reused by
 * later Parse and Execute calls on the same thread. When the base run loop ends, normally or by
 * exception, the helper is disposed and cleared, and any disposal error is ignored.
 */
using ZalviRo.Core.Threading;
using ZalviRo.DVWeb.Java;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query;
using System;

namespace ZalviRo.DVWeb.Java.Threading
{
    class JavaWorkerThread: WorkerThread, IDisposable
    {
        private IHelper helper;

        public override void Run()
        {
            try
            {
                base.Run();
            }
            finally
            {
                if (helper != null)
                {
                    try
                    {
                        helper.Dispose();
                    }
                    catch (Exception) { }
                    helper = null;
                }
            }
        }

        void initializeIfRequired()
        {
            if (helper == null)
            {
                try
                {
                    helper = ZalviRo.DVWeb.Java.Helper.internalGetTqHelper();
                }
                catch (Exception) {
                    throw;
                }
            }
        }

        void checkInitialized() {
            if (helper == null)
            {
                throw new Exception("ZalviRo.DVWeb.Google.Visualization.DataSource.Query.IHelper helper should be already initialized.");
            }
        }

        public void Parse(String tq)
        {
            initializeIfRequired();
            helper.Parse(tq);
        }

        public String Execute(String file)
        {
            // Execute never creates the helper; it throws unless Parse ran earlier on this thread.
            checkInitialized();
            return helper.Execute(file);
        }

        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }
}
