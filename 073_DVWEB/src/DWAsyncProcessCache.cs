/*
 * In-memory cache of asynchronous process results, keyed by user name and then by a cleaned query
 * string. One lock on the outer dictionary guards the user lookup; a separate lock object per user
 * guards that user's processes, so users do not block each other. Adding a result for a key that
 * is already present requests cancellation of the old process. An optional background thread wakes
 * every second and, every tenth wake, prunes or cancels entries by status and age.
 * StartManagementThread must run before StopManagementThread.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Threading;

using System.Linq;

using DVBLL;

using DVWEB;

public class DWAsyncProcessCache
	{
		/// <summary>
		/// User key to a map of process key to result; _csUser holds the per-user lock object under
		/// the same key.
		/// </summary>
		private Dictionary<string, Dictionary<string, DVAsyncProcessResult>> _cache;
		private Dictionary<string, object> _csUser;
		private int _executionTimeout;
		private int _errorTimeout;

		/// <summary>
		/// _stopRequest asks the management thread to end; the thread sets _completeEvent on exit.
		/// Both are null while no thread runs.
		/// </summary>
		private ManualResetEvent _stopRequest;
		private ManualResetEvent _completeEvent;

		public DWAsyncProcessCache(int executionTimeout, int errorTimeout)
		{
			_cache = new Dictionary<string, Dictionary<string, DVAsyncProcessResult>>();
			_csUser = new Dictionary<string, object>();
			_executionTimeout = executionTimeout;
			_errorTimeout = errorTimeout;
		}

		private static string GetUserKey(DVUser dvUser)
		{
			return dvUser.User;
		}

		/// <summary>
		/// Query strings that clean up to the same text map to the same process.
		/// </summary>
		private static string GetProcessKey(NameValueCollection queryString)
		{
			return DVQS.CleanupQS(queryString).ToString();
		}

		/// <summary>
		/// Only unfinished processes are cancelled: bAsync requests cancellation, while otherwise
		/// the cancel is carried out on the calling thread.
		/// </summary>
		private void CancelProcess(string userKey, string processKey, bool bAsync)
		{
			var process = _cache[userKey][processKey];

			if (!(process == null || process.IsCompleted))
			{
				if (bAsync) DVAsyncProcess.RequestCancel(process);
				else DVAsyncProcess.CancelExecute(process);
			}
		}

		/// <summary>
		/// The outer lock is held only to find or create the user's entry; the dictionary work then
		/// runs under the user's own lock.
		/// </summary>
		public void Add(DVUser dvUser, NameValueCollection queryString, DVAsyncProcessResult result)
		{
			Dictionary<string, DVAsyncProcessResult> processesByUser;
			object csUser;
			string userKey = GetUserKey(dvUser);
			string processKey = GetProcessKey(queryString);
			lock(_cache)
			{
				if (!_cache.ContainsKey(userKey))
				{
					_cache[userKey] = new Dictionary<string, DVAsyncProcessResult>();
					_csUser[userKey] = new object();
				}
				processesByUser = _cache[userKey];
				csUser = _csUser[userKey];
			};

			lock(csUser)
			{
				if (processesByUser.ContainsKey(processKey))
				{
					// The earlier process for the same query is asked to stop before its result is
					// replaced.
					CancelProcess(userKey, processKey, true);
					processesByUser[processKey] = result;
				}
				else processesByUser.Add(processKey, result);
			};
		}

		public DVAsyncProcessResult Get(DVUser dvUser, NameValueCollection queryString)
		{
			Dictionary<string, DVAsyncProcessResult> processesByUser;
			object csUser;
			string userKey = GetUserKey(dvUser);
			string processKey = GetProcessKey(queryString);
			lock(_cache)
			{
				if (!_cache.ContainsKey(userKey)) return null;

				processesByUser = _cache[userKey];
				csUser = _csUser[userKey];
			};

			// Returns null when the user or the process key is unknown.
			lock(csUser) return processesByUser.ContainsKey(processKey) ? processesByUser[processKey] : null;
		}

		public DVAsyncProcessResult[] GetProcessesByUser(DVUser dvUser)
		{
			string userKey = GetUserKey(dvUser);
			// Returns a snapshot array, empty for an unknown user.
			lock(_cache) return _cache.ContainsKey(userKey) ? _cache[userKey].Values.ToArray() : new DVAsyncProcessResult[0];
		}

		private void Remove(string userKey, string processKey)
		{
			Dictionary<string, DVAsyncProcessResult> processesByUser;
			object csUser;
			lock(_cache)
			{
				if (!_cache.ContainsKey(userKey)) return;

				processesByUser = _cache[userKey];
				csUser = _csUser[userKey];
			};

			lock(csUser)
			{
				DVAsyncProcessResult processToRemove;
				// The process is cancelled synchronously before being removed from the map.
				if (!processesByUser.TryGetValue(processKey, out processToRemove)) return;
				CancelProcess(userKey, processKey, false);
				processesByUser.Remove(processKey);
			}
		}

		public void Remove(DVAsyncProcessResult result)
		{
			Remove(result.UserID, result.ProcessID);
		}

		public void Remove(DVUser dvUser, NameValueCollection queryString)
		{
			Remove(GetUserKey(dvUser), GetProcessKey(queryString));
		}

		/// <summary>
		/// Cancels every unfinished process synchronously and empties the cache, holding the outer
		/// lock throughout.
		/// </summary>
		public void Clear()
		{
			lock(_cache)
			{
				foreach (string userKey in _cache.Keys)
				{
					var processesByUser = _cache[userKey];
					lock(_csUser[userKey])
					{
						foreach (string processKey in processesByUser.Keys)
						{
							CancelProcess(userKey, processKey, false);
						}
						processesByUser.Clear();
					}
				}
				_cache.Clear();
			};
		}

		/// <summary>
		/// Waits one second per loop. The counter cycles 1..9, 0, so a sweep runs on the first wake
		/// and then every 10 seconds, until _stopRequest is set.
		/// </summary>
		private void Manage()
		{
			int counter = 0;
			while (!_stopRequest.WaitOne(1000))
			{
				if (1 == (counter = (counter + 1) % 10))
				{
					string[] userKeys;
					lock(_cache) userKeys = _cache.Keys.ToArray();

					// Keys are copied first, so users removed meanwhile are skipped by the
					// TryGetValue check.
					foreach (string userKey in userKeys)
					{
						Dictionary<string, DVAsyncProcessResult> processesByUser;
						object csUser;
						lock(_cache)
						{
							if (!_cache.TryGetValue(userKey, out processesByUser)) continue;
							csUser = _csUser[userKey];
						}
						lock(csUser)
						{
							var processesToRemove = new List<string>();
							foreach (string processKey in processesByUser.Keys)
							{
								DVAsyncProcessResult result = processesByUser[processKey];
								switch (result.Status)
								{
									// Errored or cancelled entries are dropped errorTimeout
									// seconds after they end. Completed entries are dropped once
									// their output file is missing. Waiting or running ones only
									// get a cancel request after executionTimeout seconds.
									case DVAsyncStatus.Error:
									case DVAsyncStatus.Cancel:
										TimeSpan errorTimeOut = DateTime.Now - result.EndTime;
										if (errorTimeOut.TotalSeconds > _errorTimeout) processesToRemove.Add(processKey);
										break;

									case DVAsyncStatus.Complete:
										string outputPath = result.OutputPath;
										if (string.IsNullOrEmpty(outputPath) || !File.Exists(outputPath)) processesToRemove.Add(processKey);
										break;

									case DVAsyncStatus.Waiting:
									case DVAsyncStatus.Running:
										TimeSpan runningTimeOut = DateTime.Now - result.StartTime;
										if (runningTimeOut.TotalSeconds > _executionTimeout) CancelProcess(userKey, processKey, true);
										break;

									case DVAsyncStatus.Cancelling:
										// Example: executionTimeout 300 and errorTimeout 60 remove
										// a still-cancelling entry 420 seconds after it started.
										if ((DateTime.Now - result.StartTime).TotalSeconds > _executionTimeout+(_errorTimeout * 2)) processesToRemove.Add(processKey);
										break;
								}
							}
							// Keys are removed after the loop, because a dictionary cannot change
							// while it is being enumerated.
							foreach (string processKeyToRemove in processesToRemove)
							{
								processesByUser.Remove(processKeyToRemove);
							}
						}
					}
				}
			}
			_completeEvent.Set();
		}

		public void StartManagementThread()
		{
			// A second call does nothing while the events exist.
			if (_stopRequest != null || _completeEvent != null) return;

			_stopRequest = new ManualResetEvent(false);
			_completeEvent = new ManualResetEvent(false);
			Thread t = new Thread(Manage);
			t.Start();
		}

		public void StopManagementThread()
		{
			StopManagementThread(-1);
		}

		/// <summary>
		/// -1 waits without limit. If the wait times out, the events stay set, so
		/// StartManagementThread will not start a new thread.
		/// </summary>
		public void StopManagementThread(int millisecondsTimeout)
		{
			_stopRequest.Set();
			if (_completeEvent.WaitOne(millisecondsTimeout))
			{
				_stopRequest.Close();
				_completeEvent.Close();

				_stopRequest = null;
				_completeEvent = null;
			}
		}
	}
