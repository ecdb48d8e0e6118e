/*
 * Wraps a native log writer for managed callers. The constructors pass a file path to Init, and
 * the native object is held through a NativeLogWriterHandle. Disposal releases that handle and
 * drops the reference, so only the first release does any work. NativeLogWriterHandle keeps a raw
 * pointer and clears it only when disposed with disposing set to true.
 */
namespace ZalviRo.Core.Cpp.Loggers
{
    using ZalviRo.MfcInterop;
    using System;
    using System.Runtime.ExceptionServices;

    public partial class SimpleLogFileWriter : ILogFileWriter, IDisposable
    {
        /// <summary>
        /// Owns the native writer's handle until ReleaseUnmanaged disposes it and sets the field to
        /// null.
        /// </summary>
        private NativeLogWriterHandle m_CSimpleLogFileWriterHolder;

        public SimpleLogFileWriter()
        {
            // Without a path argument, a fixed default log location is used.
            this.Init(@"c:\temp\__LogFileWriter.log");
        }

        public SimpleLogFileWriter(string filePath)
        {
            this.Init(filePath);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps this instance reachable until the release above has finished.
            GC.KeepAlive(this);
        }

        private void ReleaseManaged()
        {
            this.ReleaseUnmanaged();
        }

        private void ReleaseUnmanaged()
        {
            if (null != this.m_CSimpleLogFileWriterHolder)
            {
                NativeLogWriterHandle holder = this.m_CSimpleLogFileWriterHolder;
                if (holder != null)
                {
                    holder.Dispose();
                }
                // Clearing the field makes repeated Dispose calls skip the release.
                this.m_CSimpleLogFileWriterHolder = null;
            }
        }
    }
}

namespace ZalviRo.MfcInterop
{
    using BRAROVEX;
    using System;

    internal unsafe partial class NativeLogWriterHandle : IDisposable
    {
        /// <summary>
        /// Raw pointer to the native writer, which GetObj hands out unchanged.
        /// </summary>
        private CSimpleLogFileWriter* m_obj;

        public NativeLogWriterHandle(CSimpleLogFileWriter* obj)
        {
            this.m_obj = obj;
        }

        public CSimpleLogFileWriter* GetObj()
        {
            return this.m_obj;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose runs Clear, and the disposing=false path leaves the pointer
            // untouched.
            if (disposing)
            {
                this.Clear();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
