/*
 * Runs row-writing jobs on a worker thread. WriteRows packs the writer, the rows and a
 * caller-supplied event handle into a parameters object and submits it with WriteRowsAction, which
 * hands the rows to the writer's WriteRows on the worker.
 */
using System.Collections.Generic;
using System.Threading;

using ZalviRo.Core.Threading;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml.Threading
{
    class WriterThread : WorkerThread
    {
        public WriterThread()
            : base()
        {
        }

        void WriteRowsAction(WorkerThreadActionParameters parameters)
        {
            // Submit receives the parameters object through the base type, so it is cast back here
            // to reach the writer and the rows.
            WriteRowsActionParameters params_ = parameters as WriteRowsActionParameters;
            params_.MRowsWriter.WriteRows(params_.RowsToProcess);
        }

        internal class WriteRowsActionParameters : WorkerThreadActionParameters
        {
            public ISAXExcelTabularDataMRowsWriter MRowsWriter { get; set; }
            public IList<object[]> RowsToProcess { get; set; }

            public WriteRowsActionParameters(EventWaitHandle actionPerformedEvent)
            {
                this.ActionPerformedEvent = actionPerformedEvent;
            }
        }

        /// <summary>
        /// Returns the same parameters object it queued, so the caller keeps hold of the rows and
        /// event handle belonging to this job.
        /// </summary>
        public WriteRowsActionParameters WriteRows(EventWaitHandle actionPerformedEvent, ISAXExcelTabularDataMRowsWriter mRowsWriter, IList<object[]> rows)
        {
            WriteRowsActionParameters params_ = new WriteRowsActionParameters(actionPerformedEvent)
            {
                MRowsWriter = mRowsWriter,
                RowsToProcess = rows
            };

            this.Submit(false, WriteRowsAction, params_);
            return params_;
        }
    }
}
