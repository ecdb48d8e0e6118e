/*
 * Tracks pool threads in two sets: a linked list of idle threads used as a stack, and a hash set
 * of threads that have been handed out. Threads are taken from and returned to the front of the
 * list, so the last thread returned is the first reused. Every public member locks on the list
 * object, so counts and moves between the two sets happen as one step.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace ZalviRo.Core.Threading
{

	public class WorkerThreadsList<T> : IWorkerThreadsList<T>, IWorkerThreadsListRO<T> where T : WorkerThread
	{
		LinkedList<T> workerThreadList = new LinkedList<T>();
		HashSet<T> workerThreadsInUse = new HashSet<T>();


		private T first()
		{
			// Enumerable.First throws InvalidOperationException on an empty list, so callers check
			// GetAvailableThreadsCount first.
			return this.workerThreadList.First();
		}

		private void removeFirst()
		{
			this.workerThreadList.RemoveFirst();
		}

		private LinkedListNode<T> addFirst(T workerThread)
		{
			return this.workerThreadList.AddFirst(workerThread);
		}




		private T internalGetAndRemoveFirst(bool storeAsInUse)
		{

			lock (this)
			{
				var ret = this.first();
				this.removeFirst();
				if (storeAsInUse)
					this.workerThreadsInUse.Add(ret);
				return ret;
			}
		}

		public T GetAndRemoveFirst()
		{
			return this.internalGetAndRemoveFirst(true);
		}


		/// <summary>
		/// Forgetting the thread removes it from both sets and leaves its disposal to the caller.
		/// </summary>
		public T GetAndForgetFirst()
		{
			return this.internalGetAndRemoveFirst(false);
		}

		public void InsertFirst(T workerThread)
		{
			lock (this)
			{
				workerThreadsInUse.Remove(workerThread);
				this.addFirst(workerThread);
			}
		}


		public int GetAvailableThreadsCount()
		{
			lock (this)
			{
				return workerThreadList.Count;
			}
		}
		public int GetActiveThreadsCount()
		{
			lock (this)
			{
				return workerThreadsInUse.Count;
			}
		}

		public int GetKnownThreadsCount()
		{
			lock (this)
			{
				return workerThreadList.Count + workerThreadsInUse.Count;
			}
		}






		public void DeleteAllThreads()
		{
			// Stop requests do not wait for acknowledgement, so threads may still be finishing
			// work after both sets are cleared.
			const bool waitStopConfirmation = false;
			try
			{
				lock (this)
				{
					var localAvailableThread = this.workerThreadList;
					foreach (var item in localAvailableThread)
					{
						item.RequestStop(waitStopConfirmation);
					}
					localAvailableThread.Clear();


					foreach (var item in workerThreadsInUse)
					{
						item.RequestStop(waitStopConfirmation);
					}
					workerThreadsInUse.Clear();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}




	}



}
