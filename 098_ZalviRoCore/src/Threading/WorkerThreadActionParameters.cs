/*
 * Carries one submission's completion event, worker and captured exception; the worker signals the
 * event through SetCompleted, and waiters poll it through the worker's WaitAny.
 */
using System;
using System.Threading;


namespace ZalviRo.Core.Threading
{
	public class WorkerThreadActionParameters
	{
		public object Result { get; set; }
		public EventWaitHandle ActionPerformedEvent { get; set; }
		public WorkerThread WorkerThread { get; set; }
		public Exception ex { get; set; }


		public WorkerThreadActionParameters()
		{
		}

		public WorkerThreadActionParameters(WorkerThread workerThread)
		{
			this.WorkerThread = workerThread;
		}


		public virtual void WaitForActionToBeCompleted()
		{
			// With no event there is nothing to wait for, so the call returns at once; otherwise
			// WorkerThread must be set.
			if (ActionPerformedEvent != null)
				this.WorkerThread.WaitAny(new WaitHandle[] { ActionPerformedEvent });
		}


		internal virtual void SetCompleted()
		{
			if (ActionPerformedEvent != null)
				this.ActionPerformedEvent.Set();
		}
	}
}
