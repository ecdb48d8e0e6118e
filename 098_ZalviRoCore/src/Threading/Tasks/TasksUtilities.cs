/*
 * Runs an async delegate on a thread-pool thread through Task.Run and blocks the caller with
 * GetAwaiter().GetResult(), so synchronous code can call async methods. The delegate starts with
 * no synchronization context, so its continuations do not need the blocked caller's thread. A
 * fault rethrows its first exception directly instead of an AggregateException.
 */
using System;
using System.Threading.Tasks;


namespace ZalviRo.Core.Threading.Tasks
{
	public class TasksUtilities
	{
		#region Void



		public static void RunTaskFromSynchronousMethod(Func<Task> action)
		{
			// The lambda captures the arguments before the task starts; the overloads differ only
			// in how many arguments they forward.
			Task.Run(() => action()).GetAwaiter().GetResult();
		}

		public static void RunTaskFromSynchronousMethod<T1>(T1 p1, Func<T1, Task> action)
		{
			Task.Run(() => action(p1)).GetAwaiter().GetResult();
		}

		public static void RunTaskFromSynchronousMethod<T1, T2>(T1 p1, T2 p2, Func<T1, T2, Task> action)
		{
			Task.Run(() => action(p1, p2)).GetAwaiter().GetResult();
		}

		public static void RunTaskFromSynchronousMethod<T1, T2, T3>(T1 p1, T2 p2, T3 p3, Func<T1, T2, T3, Task> action)
		{
			Task.Run(() => action(p1, p2, p3)).GetAwaiter().GetResult();
		}


		#endregion


		#region returned value

		/// <summary>
		/// Task.Run unwraps the Task&lt;TRet&gt; that func returns, so GetResult yields TRet itself
		/// rather than a nested task.
		/// </summary>
		public static TRet RunTaskFromSynchronousMethod<TRet>(Func<Task<TRet>> func)
		{
			return Task.Run(() => func()).GetAwaiter().GetResult();
		}

		public static TRet RunTaskFromSynchronousMethod<T1, TRet>(T1 p1, Func<T1, Task<TRet>> func)
		{
			return Task.Run(() => func(p1)).GetAwaiter().GetResult();
		}

		public static TRet RunTaskFromSynchronousMethod<T1, T2, TRet>(T1 p1, T2 p2, Func<T1, T2, Task<TRet>> func)
		{
			return Task.Run(() => func(p1, p2)).GetAwaiter().GetResult();
		}

		public static TRet RunTaskFromSynchronousMethod<T1, T2, T3, TRet>(T1 p1, T2 p2, T3 p3, Func<T1, T2, T3, Task<TRet>> func)
		{
			return Task.Run(() => func(p1, p2, p3)).GetAwaiter().GetResult();
		}

		public static TRet RunTaskFromSynchronousMethod<T1, T2, T3, T4, TRet>(T1 p1, T2 p2, T3 p3, T4 p4, Func<T1, T2, T3, T4, Task<TRet>> func)
		{
			return Task.Run(() => func(p1, p2, p3, p4)).GetAwaiter().GetResult();
		}

		public static TRet RunTaskFromSynchronousMethod<T1, T2, T3, T4, T5, TRet>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, Func<T1, T2, T3, T4, T5, Task<TRet>> func)
		{
			return Task.Run(() => func(p1, p2, p3, p4, p5)).GetAwaiter().GetResult();
		}


		#endregion


	}
}
