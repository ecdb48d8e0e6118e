/*
 * Pool of up to maxThreads WriterThread workers with CreateBackgroundsThreads turned off; its
 * Dispose hides the base method and swallows any exception the base throws.
 */
using System;

using ZalviRo.Core.Threading;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml.Threading
{
    class WriterThreadsPool : WorkerThreadsPool<WriterThread>, IDisposable
    {
        public WriterThreadsPool(int maxThreads)
            : base(maxThreads)
        {
            CreateBackgroundsThreads = false;
        }

        public new void Dispose()
        {
            try
            {
                base.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
