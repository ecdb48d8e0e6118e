namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    using System.Collections.Generic;
    using System.Threading;
    using ZalviRo.Core.Threading;
    using ZalviRo.Microsoft.DocumentFormat.OpenXml.Threading;
    using DDIXLib;

    /// <summary>
    /// Multithreaded version of <see cref="SAXExcelTabularDataMRowsWriterWrapper"/>.
    /// </summary>
    internal class SAXExcelTabularDataMRowsMTWriterWrapper : SAXExcelTabularDataMRowsWriterWrapper,
        ISAXExcelTabularDataWriter, ISAXExcelTabularDataMRowsWriterWrapper, System.IDisposable
    {
        /// <summary>
        /// Underlying pool containing the worker threads.
        /// </summary>
        private WriterThreadsPool pool = new WriterThreadsPool(10);

        /// <summary>
        /// Manual reset event used to manage the rendezvouz with the worker thread.
        /// </summary>
        private ManualResetEvent actionPerformedEvent = new ManualResetEvent(true);

        /// <summary>
        /// Worker thread access field. Initially, set to null.
        /// </summary>
        private WorkerThreadAccess<WriterThread> workerThreadAccess;

        /// <summary>
        /// Data exchange object. Initially, set to null.
        /// </summary>
        private WorkerThreadActionParameters parameters;

        /// <summary>
        /// First buffer for rows. It is aliased by <see cref="SAXExcelTabularDataMRowsWriterWrapper.rows"/>
        /// in the first iteration.
        /// </summary>
        private IList<object[]> rows1;

        /// <summary>
        /// Index, 0 or 1, of the buffer in bothRows that currently takes new rows.
        /// </summary>
        private int currentRows;

        /// <summary>
        /// Holds both buffers so that flush can switch between them by flipping currentRows.
        /// </summary>
        private IList<object[]>[] bothRows;

        /// <summary>
        /// Second buffer for rows.
        /// </summary>
        /// <remarks>
        /// Assumed not to be <codec>null</codec>.
        /// </remarks>
        private IList<object[]> rows2 = new List<object[]>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SAXExcelTabularDataMRowsMTWriterWrapper"/>
        /// class. Wraps the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">Underlying writer. Assumed not to be <codec>null</codec>.</param>
        public SAXExcelTabularDataMRowsMTWriterWrapper(ISAXExcelTabularDataWriter writer) : 
            base(writer)
        {
            // The base class adds rows to the field rows, so the first buffer must be that same
            // list.
            rows1 = rows;  // aliased initial buffer
            bothRows = new IList<object[]>[] { rows1, rows2 };
        }

        /// <summary>
        /// Releases the resources associated with the current worker thread
        /// access field and sets it to null.
        /// </summary>
        private void releaseThreadAccess()
        {
            // Locking keeps the access object from being released twice when two callers reach
            // this at once.
            lock (this)
            {
                if (workerThreadAccess != null)
                {
                    workerThreadAccess.Dispose(); // releases thread
                    workerThreadAccess = null;
                }
            }
        }

        /// <summary>
        /// Waits for the end of the worker action previously started, if any.
        /// </summary>
        /// <remarks>
        /// The current worker thread access object is released.
        /// May throw an exception if the worker action failed.
        /// </remarks>
        private void wait()
        {
            // wait for end of action
            actionPerformedEvent.WaitOne();
            releaseThreadAccess();
            // Read after release so the thread goes back to the pool even when the action failed.
            if (parameters != null && parameters.ex != null)
            {
                throw parameters.ex; // propagate exception
            }
        }

        /// <summary>
        /// Disposes if not null, sets to null and ignores exceptions.
        /// </summary>
        private void tryDisposePool()
        {
            if (pool != null)
            {
                try
                {
                    pool.Dispose();
                }
                catch (System.Exception)
                {
                }
                pool = null;
            }
        }

        #region nonprimitive
        public new void WriteEx(object[] data, DDI_DataTypes[] types, uint[] formats)
        {
            // The pending rows are sent first and their worker must finish before the single row
            // goes straight to the writer, so rows keep their order.
            flush();
            wait(); // wait for end of possible action
            base.WriteEx(data, types, formats);
        }

        public new void FinishWrite()
        {
            flush();
            wait(); // wait for end of action
            base.FinishWrite();
        }

        public new void Close()
        {
            // A closed wrapper has a null writer; a second Close does nothing.
            if (writer == null)
            {
                return; // only in "closed" state
            }

            flush();
            wait();

            // Every worker action has ended before the base closes the writer, so no thread writes
            // to a closed writer.
            base.Close();
            tryDisposePool();
        }
        #endregion

        protected override void flush()
        {
            // Only the active buffer is checked; the other buffer may still be in use by a worker.
            IList<object[]> pendingRows = bothRows[currentRows];
            if (pendingRows.Count == 0)
            {
                return; // nothing to write
            }

            // wait for previous flush
            wait();

            // Reset before the action starts so that the next wait blocks until the worker signals
            // that it has finished.
            actionPerformedEvent.Reset();

            // acquire thread
            workerThreadAccess = pool.GetThread(30000);
            // GetThread takes a 30000 timeout, and this code holds only one worker at a time,
            // because it waits for the previous one first.
            WriterThread workerThread = workerThreadAccess.WorkerThread;

            // start "flush" action
            parameters = workerThread.WriteRows(actionPerformedEvent, mRowsWriter, pendingRows);

            // switch rows collection: new rows will be stored in the other
            // buffer, preventing data race with the worker thread
            this.currentRows ^= 1;
            // The buffer switched to was handed to the worker a flush ago and that worker has
            // finished, so clearing it cannot race.
            rows = bothRows[this.currentRows];
            rows.Clear();
        }

        /// <summary>
        /// Releases all the resources used by this writer.
        /// </summary>
        public new void Dispose()
        {
            try
            {
                // Pending rows are handed to a worker and that worker ends before the base
                // disposes the writer.
                flush();
                wait();
            }
            catch (System.Exception) // ignore
            {
            }
            try
            {
                base.Dispose();
            }
            catch (System.Exception) // ignore
            {
            }
            // The pool is disposed even when the base dispose throws.
            tryDisposePool();
        }
    }
}
