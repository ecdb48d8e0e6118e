using System;
using System.Threading;


namespace ZalviRo.Core.Threading
{
	public delegate void WorkerThreadActionPerformedEventHandler(object sender, WorkerThreadActionPerformedArgs e);
	public delegate void WorkerThreadActionCompletedEventHandler(object sender, WorkerThreadActionPerformedArgs e);
	public delegate void WaitingForActionToBeCompletedEventHandler(object sender, WaitForActionToBeCompletedEventsArg e);


	public interface IWorkerThreadsPool<T> : IDisposable
		where T : WorkerThread, new()
	{
		IWorkerThreadsListRO<T> ThreadsListRO { get; }



		/// <summary>
		/// Change le nombre max de thread actifs. Se comporte de manière différente selon
		/// si c'est augmentation ou diminution, attantion.
		/// </summary>
		/// <param name="max"></param>
		/// <param name="delay"></param>
		/// <param name="throwIfDesiredValueNotReached"></param>
		/// <returns></returns>
		int SetMaxThreads(int max, int delay, bool throwIfDesiredValueNotReached);

		/// <summary>
		/// Retourne (eventuellement après quelques délai d'attente) un WorkerThread disponible.
		/// le délai d'attente est précisé avec delayInMilliSeconds.
		/// </summary>
		/// <param name="durationMilliSeconds"></param>
		/// <returns>
		/// Noter bien que WorkerThreadAccess() contient un IDisposable et est donc prévu pour etre encapsulé dans
		/// un using qui se chargera de nettoyer et libérer les worker threads.
		/// </returns>
		WorkerThreadAccess<T> GetThread(int durationMilliSeconds);

		void ReleaseThread(T workerThread);


		/// <summary>
		/// Change le nombre max de threads en cours d'execution
		/// noter que le nombre reel final de threads sera le min de 
		/// MaxThreads et du nombre de threads reelement instanciés,
		/// en effet : obliger d'avoir toujours MaxThreads threads démarrés, c'est un peu nul.
		/// </summary>
		int MaxThreads { get; set; }
	}

	/// <summary>
	/// Returns the thread to the pool on first Dispose only; meant to be held in a using block.
	/// </summary>
	public class WorkerThreadAccess<T> : IDisposable where T : WorkerThread, new()
	{
		public T WorkerThread { get; private set; }

		public WorkerThreadAccess(IWorkerThreadsPool<T> pool, T workerThread)
		{
			this.pool = pool;
			this.WorkerThread = workerThread;
		}

		bool disposed = false;

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				try
				{
					pool.ReleaseThread(this.WorkerThread);
				}
				catch (Exception)
				{
					throw;
				}

			}
		}

		IWorkerThreadsPool<T> pool;

	}



	public class WorkerThreadsPool<T> : IWorkerThreadsPool<T>
		where T : WorkerThread, new()
	{
		public const int HighestMaxValue = 1000;

		public IWorkerThreadsListRO<T> ThreadsListRO { get { return threadsList; } }

		public int MaxThreads
		{
			get
			{
				// Locks on the pool instance itself, shared with the other members below.
				lock (this)
				{
					return maxThreads;
				}
			}
			set
			{
				lock (this)
				{
					checkMaxThreadsDesiredValue(value);
					// First assignment creates the semaphore with maxThreads free slots; later
					// ones go through SetMaxThreads.
					if (null == threadsSem)
					{
						maxThreads = value;
						// Semaphore ceiling is HighestMaxValue so later increases can Release
						// extra slots.
						threadsSem = new Semaphore(maxThreads, HighestMaxValue);
					}
					else
					{
						this.SetMaxThreads(value, 0, true);
					}
				}
			}
		}


		public bool CreateBackgroundsThreads { get; set; }



		IWorkerThreadsList<T> threadsList = new WorkerThreadsList<T>();
		Semaphore threadsSem;
		int maxThreads;



		public WorkerThreadsPool(int maxThreads)
		{
			this.MaxThreads = maxThreads;
		}

		public WorkerThreadAccess<T> GetThread(int delayInMilliSeconds)
		{
			// A slot is taken before a thread is chosen, so at most maxThreads accesses are handed
			// out at once.
			if (threadsSem.WaitOne(delayInMilliSeconds))
			{
				T res;

				lock (this)
				{
					// Threads are created lazily only when no idle one exists.
					if (threadsList.GetAvailableThreadsCount() == 0)
					{
						// On instancie un nouveau thread...
						res = new T();
						res.Create(this.CreateBackgroundsThreads);

						// on l'ajoute à la liste des availables threads
						threadsList.InsertFirst(res);

						// comme si on venait de le recycler
						res = threadsList.GetAndRemoveFirst();


					}
					else
					{
						res = threadsList.GetAndRemoveFirst();
					}
				}
				return new WorkerThreadAccess<T>(this, res);
			}
			else
			{
				// Zero delay means a non-blocking try that returns null; any other delay throws on
				// timeout.
				if (delayInMilliSeconds == 0)
					return null;
				else
					throw new TimeoutException("Unable to get a worker thread");
			}
		}


		public void ReleaseThread(T workerThread)
		{
			lock (this)
			{
				// Stopped threads, or threads beyond the current limit after a decrease, are
				// disposed instead of kept idle.
				if (workerThread.Stopped || (threadsList.GetKnownThreadsCount() > this.MaxThreads))
				{
					threadsList.InsertFirst(workerThread);
					threadsList.GetAndForgetFirst().Dispose();
				}
				else
					threadsList.InsertFirst(workerThread);
			}

			// The slot is freed even when the thread was disposed.
			threadsSem.Release();
		}

		public int SetMaxThreads(int max, int delay, bool throwIfDesiredValueNotReached)
		{
			checkMaxThreadsDesiredValue(max);

			lock (this)
			{
				// Positive count adds slots at once; negative count removes them by acquiring free
				// slots.
				var count = max - this.maxThreads;


				// il faut allonger la sauce (ajouter des producteurs au system)
				if (count > 0)
				{
					threadsSem.Release(count);
					maxThreads = max;
				}

				// il faut raccourcir la sauce...
				// c'est bien sur une "demande", le processus n'est pas instantane
				// en effet, les threads ne sont pas tués avant leur prochaine exécution
				// donc ce processus utilise le nbre de slots libres pour réduire le nombre
				// de producteurs concurrents.
				else if (count < 0)
				{

					// il faut enlever|supprimer|"consommer" des producteurs dans le systeme...
					// on ne peut donc pas enlever de thread directement, on va boucher les slots 
					// disponibles pour les processeurs de thread.

					// on fait comme si on redemandaient plutot des threads, en enlevant de fait les
					// slots disponibles, il reste donc moins de producteurs possibles au systeme...
					// Comme c'est un processus, on peut imaginer que le nombre de threads reellement
					// actifs n'est pas egale immediatement a la valeur souhaitee.

					int i = count;
					for (; i < 0; i++)
					{
						bool t;

						if (delay > 0)
						{
							t = threadsSem.WaitOne(delay);
						}
						else
						{
							// With no delay only a free slot is taken, since ReleaseThread cannot
							// run to free a slot while the pool lock is held.
							t = threadsSem.WaitOne(0);
						}

						if (t == false)
							// on doit pouvoir acquerir un producteur, c-a-d un slot dispo
							// on s'arrete donc d'enlever des slots
							// peut etre amenee a indiquer que l'on n'a pas reussi a
							// aller aussi loin dans la baisse du nombre de threads que souhaité...
							break;

						// Each slot taken also retires one idle thread when there is one.
						if (this.threadsList.GetAvailableThreadsCount() > 0)
							this.threadsList.GetAndForgetFirst().Dispose();
					}


					// i counts the slots still not removed; for example max 5 from 8 with one slot
					// taken gives count -3, i -2, so maxThreads becomes 7.
					this.maxThreads += count - i;

					if (i < 0)
					{
						if (throwIfDesiredValueNotReached)
						{
							throw new Exception("Unable to set the MaxThread value to the desired value: [" + max.ToString() + "], current value is now [" + this.maxThreads.ToString() + "]");
						}
					}
				}

				return this.maxThreads;
			}


		}

		private void checkMaxThreadsDesiredValue(int value)
		{
			// Valid range is 1 to HighestMaxValue inclusive.
			if ((value < 1) || (value > HighestMaxValue))
			{
				throw new ArgumentOutOfRangeException("[" + value.ToString() + "] is not a valid value for MaxThreads. Valid values must be between 1 and " + HighestMaxValue.ToString());
			}
		}

		public void Dispose()
		{
			// Only signals threads to stop; the semaphore is not disposed.
			this.threadsList.DeleteAllThreads();
		}



	}
}
