using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

namespace ZalviRo.Core.Threading
{
	/// <summary>
	/// Runs one submitted action at a time on its own thread; Submit hands work over through shared
	/// fields plus three events.
	/// </summary>
	public class WorkerThread : IDisposable
	{
		public AutoResetEvent ActionPerformedEvent { get; set; }
		public bool Stop { get; private set; }
		public bool Stopped { get; private set; }
		public int DelayWait { get; set; }


		/// <summary>
		/// Auto-reset so each Set releases exactly one wait, pairing one submit with one pickup.
		/// </summary>
		private AutoResetEvent actionSubmittedEvent = new AutoResetEvent(false);
		private AutoResetEvent actionSeenEvent = new AutoResetEvent(false);
		/// <summary>
		/// Manual-reset so once stopped every later wait sees it, including waits in Submit and
		/// WaitForActionToBeCompleted.
		/// </summary>
		private ManualResetEvent stopEvent = new ManualResetEvent(false);

		public WorkerThread()
		{
			this.DelayWait = 100;
		}


		public virtual void Run()
		{
			try
			{
				WaitHandle[] waitHandles = { this.actionSubmittedEvent, this.stopEvent };
				while (true)
				{
					// Index 0 is a submission, 1 is a stop request; a timeout never reaches here
					// because WaitAny loops on it.
					switch (WaitAny(waitHandles))
					{
						case 0:
							performAction(submittedAction, submittedParameters);
							break;

						case 1:
							// Releases a RequestStop(true) caller waiting on actionSeenEvent.
							actionSeenEvent.Set();
							this.Stopped = true;
							return;

						default:
							this.Stopped = true;
							return;
					}
				}
			}
			catch (Exception)
			{
				// Any exception ends the loop silently; the finally still marks the thread
				// stopped.
				return;
			}
			finally
			{
				Stopped = true;
			}
		}


		/// <summary>
		/// Starts a new OS thread each call, so calling it twice runs two loops on the same events.
		/// </summary>
		public void Create([DefaultValue(false)] bool backGround)
		{
			Thread t = new Thread(Run);
			t.IsBackground = backGround;
			t.Start();
		}

		#region submission du travail

		public event WorkerThreadActionCompletedEventHandler OnWorkerThreadActionPerformed;

		Action<WorkerThreadActionParameters> submittedAction;
		WorkerThreadActionParameters submittedParameters;

		public void Submit(Action<WorkerThreadActionParameters> action, WorkerThreadActionParameters parameters)
		{
			this.Submit(true, action, parameters);
		}

		public void Submit(bool waitForActionPerformed, Action<WorkerThreadActionParameters> action, WorkerThreadActionParameters parameters)
		{
			// les parametres de l'actiont joues un double role :
			// On s'en sert en interne pour connaitre quels evenements attendre
			// et eventuellement repercuter par la suite une exception levee pendant l'execution de l'action
			// et on s'en sert par la meme occasion pour passer des informations au thread qui va executer l'action
			// (par ailleurs, tant qu'a faire, ca les prefere toujours à passer un Object en parameter)

			if (parameters.ActionPerformedEvent == null)
			{
				this.ActionPerformedEvent = new AutoResetEvent(false);
				parameters.ActionPerformedEvent = this.ActionPerformedEvent;
			}
			if (parameters.WorkerThread == null)
				parameters.WorkerThread = this;

			// hmmm : a priori, il parait qu'il puesse y avoir des soucis de concurence (enfin...)
			// si par exemple on lance un Submit depuis un endroit pendant qu'on en execute un 
			// (ou qu'on attend la fin de son execution) depuis un autre endroit.
			// C'est pour cela que plus haut on a allou a la sumbission et a l'action 
			// une structure de donnee specifique (les parameters plutot qu'utiliser un champ de l'objet directement)
			submittedAction = action;
			// Stored in fields, so a second Submit before the worker picks these up overwrites the
			// first.
			submittedParameters = parameters;

			// Submit blocks until the worker signals it has taken the action, not until it
			// finishes.
			actionSubmittedEvent.Set();
			var handles = new WaitHandle[] { actionSeenEvent, stopEvent };
			var waitAnyResult = WaitAny(handles);

			switch (waitAnyResult)
			{
				case 0:

					if (waitForActionPerformed)
					{
						// on peut appeler Wait si on veut s'assurer que l'action à bien ete executee
						this.WaitForActionToBeCompleted(parameters);
					}

					break;

				case 1:
					// Stop reached before pickup; the action will never run.
					throw new ThreadInterruptedException("Thread was stopped while submitting action.");

				default:
					throw new SynchronizationLockException("Synchronization Exception while submitting action.");
			}
		}

		public void WaitForActionToBeCompleted(WorkerThreadActionParameters parameters)
		{
			// A null argument falls back to the last submitted parameters.
			if (parameters == null)
				parameters = this.submittedParameters;

			var handles = new WaitHandle[] { parameters.ActionPerformedEvent, stopEvent };
			var AnyRes = WaitAny(handles);
			switch (AnyRes)
			{
				case 0:
					// An exception from the action is rethrown here on the waiting thread.
					if (parameters.ex != null)
						throw parameters.ex;
					break;

				case 1:
					throw new ThreadInterruptedException("Thread was stopped while waiting for action to be completed.");

				default:
					throw new SynchronizationLockException("Synchronization Exception while waiting for action to be completed.");
			}
		}

		public void WaitForActionToBeCompleted()
		{
			WaitForActionToBeCompleted(null);
		}


		public event WaitingForActionToBeCompletedEventHandler OnWaitingForActionToBeCompleted;

		#endregion


		/// <summary>
		/// Setting Stop alone does nothing to an action already running; it ends only when the loop
		/// next waits.
		/// </summary>
		public void RequestStop(bool waitAck)
		{
			Stop = true;
			stopEvent.Set();
			if (waitAck)
			{
				// on attend d'etre sur que le thread est bien sortie de la boucle d'attente...
				actionSeenEvent.WaitOne();
			}
		}

		public void RequestStop()
		{
			RequestStop(false);
		}

		public int WaitAny(WaitHandle[] handles)
		{
			return WaitAny(handles, null);
		}

		/// <summary>
		/// Polls in slices of DelayWait (100 ms when zero or negative) so
		/// OnWaitingForActionToBeCompleted fires on every slice.
		/// </summary>
		private int WaitAny(WaitHandle[] handles, WorkerThreadActionParameters parameters)
		{
			int res = WaitHandle.WaitTimeout;

			while (res == WaitHandle.WaitTimeout)
			{
				res = WaitHandle.WaitAny(handles, this.DelayWait > 0 ? this.DelayWait : 100);
				if (OnWaitingForActionToBeCompleted != null)
				{
					OnWaitingForActionToBeCompleted(
						this,
						new WaitForActionToBeCompletedEventsArg()
						{
							Thread = this,
							WaitAnyResult = res,
							Parameters = parameters
						});
				}
			}

			// Results outside the handle range other than a timeout (for example an abandoned
			// mutex code) are treated as errors.
			if ((res < 0) || (res >= handles.Count()))
			{
				if (res != WaitHandle.WaitTimeout)
				{
					// should never be here 
					throw new SynchronizationLockException("WaitHandle.WaitAny() returning [" + res.ToString() + "]");
				}
			}


			return res;
		}


		private void performAction(Action<WorkerThreadActionParameters> action, WorkerThreadActionParameters parameters)
		{
			try
			{
				// Signals pickup before running, so Submit returns while the action may still be
				// in progress.
				actionSeenEvent.Set();

				try
				{
					action(parameters);
				}

				catch (Exception ex)
				{
					// Recorded so the waiting thread can rethrow it.
					parameters.ex = ex;
					throw;	//	on la relaisse
				}

				finally
				{
					// Completion is signalled even when the action throws, so waiters never hang
					// on a failed action.
					parameters.SetCompleted();
				}


				if (OnWorkerThreadActionPerformed != null)
				{
					OnWorkerThreadActionPerformed(this, new WorkerThreadActionPerformedArgs() { Parameters = parameters });
				}

			}

			catch (Exception ex)
			{
				// The exception reaches listeners only through the event args; nothing escapes to
				// Run.
				if (OnWorkerThreadActionPerformed != null)
					OnWorkerThreadActionPerformed(this, new WorkerThreadActionPerformedArgs() { ex = ex });

			}

		}



		/// <summary>
		/// Only asks the thread to stop and does not wait; the event handles are not closed.
		/// </summary>
		public virtual void Dispose()
		{
			try
			{
				this.RequestStop();
			}
			catch (Exception)
			{
				// on fait ce qu'on peut...
			}
		}
	}



	public class WorkerThreadActionPerformedArgs : EventArgs
	{
		public WorkerThreadActionParameters Parameters { get; set; }
		public Exception ex { get; set; }
	}


	public class WaitForActionToBeCompletedEventsArg : EventArgs
	{
		public WorkerThread Thread { get; set; }
		public int WaitAnyResult { get; set; }
		public WorkerThreadActionParameters Parameters { get; set; }
	}
}
