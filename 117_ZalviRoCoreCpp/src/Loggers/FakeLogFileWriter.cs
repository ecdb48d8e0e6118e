namespace ZalviRo.Core.Cpp.Loggers
{
    using System;
    using System.Runtime.ExceptionServices;

    public class FakeLogFileWriter : ILogFileWriter, IDisposable
    {
        public FakeLogFileWriter()
        {
        }

        public FakeLogFileWriter(string filePath)
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool A_0)
        {
            // Both dispose paths end in ReleaseUnmanaged, which holds nothing to free.
            if (A_0)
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
        }

        private void ReleaseManaged()
        {
            this.ReleaseUnmanaged();
        }

        private void ReleaseUnmanaged()
        {
        }

        public virtual void Write(string data)
        {
        }

        public virtual void WriteLine(string data)
        {
        }
    }
}
