/*
 * Blocks on a task in short Wait slices and pumps Windows Forms messages between slices when the
 * thread runs a message loop, so a UI thread stays responsive. The generic overloads all funnel
 * into one loop that also counts down a time budget and watches a cancellation token.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;

namespace ZalviRo.Core.Threading.Tasks
{
	public static class Extensions
	{
		public static void WaitWithEvents(this Task task, int delay = 100)
		{
			while (!task.Wait(delay))
				if (Application.MessageLoop) Application.DoEvents();   // (a web request has no loop to pump; Mono's DoEvents needs a display)
		}


		public static T WaitWithEvents<T>(this Task<T> task, CancellationToken ct, bool throwOnTimeout = false)
		{
			// Int32.MaxValue milliseconds is about 24.8 days, so in practice the budget never runs
			// out.
			var tmpValue = Int32.MaxValue;
			return WaitWithEvents(task, ref tmpValue, ct, throwOnTimeout);
		}

		public static T WaitWithEvents<T>(this Task<T> task, int delay = 100, CancellationToken? ct = null, bool throwOnTimeout = false)
		{
			var tmpValue = Int32.MaxValue;
			return WaitWithEvents(task, ref tmpValue, delay, ct, throwOnTimeout);
		}

		public static T WaitWithEvents<T>(this Task<T> task, ref int maxWait, CancellationToken? ct = null, bool throwOnTimeout = false)
		{
			return WaitWithEvents(task, ref maxWait, 100, ct, throwOnTimeout);
		}

		public static T WaitWithEvents<T>(this Task<T> task, ref int maxWait, int delay, CancellationToken? ct = null, bool throwOnTimeout = false)
		{
			while (!task.Wait(delay))
			{
				if (Application.MessageLoop) Application.DoEvents();
				if (ct != null)
				{
					if (throwOnTimeout)
					{
						ct.ThrowIfCancellationRequested();
					}
					else if (ct.IsCancellationRequested())
					{
						maxWait = 0;
					}
				}

				// With maxWait 250 and delay 100, failed slices leave 150, then 50, then 0, so the
				// third failed slice returns default(T) or throws TimeoutException. A cancelled
				// token without throwOnTimeout has already set the budget to zero, so the loop
				// ends on that pass.
				if (maxWait >= delay)
					maxWait = maxWait - delay;
				else
					maxWait = 0;

				if (maxWait <= 0)
				{
					if (throwOnTimeout)
						throw new TimeoutException();
					else
						return default(T);
				}
			}
			return task.Result;
		}



		public static void Wait2(this Task task)
		{
			task.Wait();
		}

		public static T Wait2<T>(this Task<T> task)
		{
			task.Wait();
			return task.Result;
		}
	}
}
