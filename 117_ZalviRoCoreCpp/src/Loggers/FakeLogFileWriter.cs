/*
 * A do-nothing ILogFileWriter: each write and disposal call returns without side effects, so it
 * can fill an ILogFileWriter slot when no log output is wanted.
 */
namespace ZalviRo.Core.Cpp.Loggers
{
    using System;
    using System.Runtime.ExceptionServices;

    public class FakeLogFileWriter : ILogFileWriter, IDisposable
    {
        public FakeLogFileWriter()
        {
        }

        /// <summary>
        /// The path is ignored, and no file is touched.
        /// </summary>
        public FakeLogFileWriter(string filePath)
        {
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

        /// <summary>
        /// Dispose(true) reaches ReleaseUnmanaged through ReleaseManaged, and both are empty.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void ReleaseManaged()
        {
            this.ReleaseUnmanaged();
        }

        private void ReleaseUnmanaged()
        {
        }

        /// <summary>
        /// The text is discarded, and WriteLine discards its text the same way.
        /// </summary>
        public virtual void Write(string data)
        {
        }

        public virtual void WriteLine(string data)
        {
        }
    }
}
