/*
 * Keeps asynchronous process results per user, with each result keyed by the cleaned query string
 * that started it. Locking happens at two levels. The lock on _cache guards the outer dictionary
 * and _csUser, and each user's own lock object guards that user's inner dictionary. Public methods
 * take the outer lock only long enough to find the inner dictionary and its lock, then work under
 * the user lock. An optional background thread started by StartManagementThread sweeps the cache
 * every ten seconds, cancelling results that run too long and dropping old failed or finished
 * ones. StopManagementThread ends that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Collections.Specialized;
using DVBLL;

public class DWAsyncProcessCache
{
    #region Members

    /// <summary>
    /// User key to (process key to result); each inner dictionary is used only while holding the
    /// matching _csUser object.
    /// </summary>
    private Dictionary<string, Dictionary<string, DVAsyncProcessResult>> _cache;
    /// <summary>
    /// Per-user lock objects, added together with the user's inner dictionary in Add.
    /// </summary>
    private Dictionary<string, object> _csUser;
    /// <summary>
    /// Execution and error timeouts, in seconds, compared with TotalSeconds in Manage.
    /// </summary>
    private int _executionTimeout;
    private int _errorTimeout;

    /// <summary>
    /// Set to ask Manage to exit; Manage sets _completeEvent once it has left its loop.
    /// </summary>
    private ManualResetEvent _stopRequest;
    private ManualResetEvent _completeEvent;

    #endregion

    #region Protected/Private Methods

    private static string GetUserKey(DVUser dvUser)
    {
        return dvUser.User;
    }

    /// <summary>
    /// Two query strings that differ only in what DVQS.CleanupQS removes give the same key and so
    /// share one cache entry.
    /// </summary>
    private static string GetProcessKey(NameValueCollection queryString)
    {
        NameValueCollection cleared = DVQS.CleanupQS(queryString);
        return cleared.ToString();
    }

    /// <summary>
    /// Reads the entry directly, so callers must hold the user's lock and the key must exist. Only
    /// an unfinished result is cancelled. bAsync picks DVAsyncProcess.RequestCancel; otherwise
    /// DVAsyncProcess.CancelExecute is called.
    /// </summary>
    private void CancelProcess(string userKey, string processKey, bool bAsync)
    {
        DVAsyncProcessResult result = _cache[userKey][processKey];
        if (result != null && !result.IsCompleted)
        {
            if (bAsync)
            {
                DVAsyncProcess.RequestCancel(result);
            }
            else
            {
                DVAsyncProcess.CancelExecute(result);
            }
        }
    }

    #endregion

    #region Constructors

    public DWAsyncProcessCache(int executionTimeout, int errorTimeout)
    {
        _cache = new Dictionary<string, Dictionary<string, DVAsyncProcessResult>>();
        _csUser = new Dictionary<string, object>(); 
        _executionTimeout = executionTimeout;
        _errorTimeout = errorTimeout;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Stores a result, creating the user's dictionary and lock on first use.
    /// </summary>
    public void Add(DVUser dvUser, NameValueCollection queryString, DVAsyncProcessResult result)
    {
        string userKey = GetUserKey(dvUser);
        string processKey = GetProcessKey(queryString);

        Dictionary<string, DVAsyncProcessResult> dict;
        object cs;

        lock (this._cache)
        {
            if (!_cache.ContainsKey(userKey))
            {
                _cache[userKey] = new Dictionary<string, DVAsyncProcessResult>();
                _csUser[userKey] = new object();
            }
            dict = _cache[userKey];
            cs = _csUser[userKey];
        }

        lock (cs)
        {
            // A repeated request asks the earlier result to cancel before the new one replaces it.
            if (dict.ContainsKey(processKey))
            {
                CancelProcess(userKey, processKey, true);
                dict[processKey] = result;
            }
            else
            {
                dict.Add(processKey, result);
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown user or process.
    /// </summary>
    public DVAsyncProcessResult Get(DVUser dvUser, NameValueCollection queryString)
    {
        string userKey = GetUserKey(dvUser);
        string processKey = GetProcessKey(queryString);

        Dictionary<string, DVAsyncProcessResult> dict;
        object cs;
        lock (this._cache)
        {
            if (!_cache.ContainsKey(userKey))
                return null;

            dict = _cache[userKey];
            cs = _csUser[userKey];
        }

        lock (cs)
        {
            return dict.ContainsKey(processKey) ? dict[processKey] : null;
        }
    }

    /// <summary>
    /// Returns a copy of the user's results as an array, empty for an unknown user.
    /// </summary>
    public DVAsyncProcessResult[] GetProcessesByUser(DVUser dvUser)
    {
        string userKey = GetUserKey(dvUser);

        lock (this._cache)
        {
            return _cache.ContainsKey(userKey) ? _cache[userKey].Values.ToArray() : new DVAsyncProcessResult[0];
        }
    }

    /// <summary>
    /// Cancels an unfinished result synchronously, then drops it. Unknown keys are ignored.
    /// </summary>
    private void Remove(string userKey, string processKey)
    {
        Dictionary<string, DVAsyncProcessResult> dict;
        object cs;
        DVAsyncProcessResult result;

        lock (this._cache)
        {
            if (!_cache.ContainsKey(userKey))
                return;

            dict = _cache[userKey];
            cs = _csUser[userKey];
        }

        lock (cs)
        {
            if (!dict.TryGetValue(processKey, out result))
                return;

            CancelProcess(userKey, processKey, false);
            dict.Remove(processKey);
        }
    }

    public void Remove(DVAsyncProcessResult result)
    {
        // The result's own UserID and ProcessID are used as the user and process keys.
        Remove(result.UserID, result.ProcessID);
    }

    public void Remove(DVUser dvUser, NameValueCollection queryString)
    {
        Remove(GetUserKey(dvUser), GetProcessKey(queryString));
    }

    /// <summary>
    /// Cancels each cached result synchronously under its user's lock, then empties every
    /// dictionary.
    /// </summary>
    public void Clear()
    {
        Dictionary<string, DVAsyncProcessResult> dict;
        object cs;
        lock (this._cache)
        {
            foreach (string userKey in this._cache.Keys)
            {
                dict = this._cache[userKey];
                cs = this._csUser[userKey];
                lock (cs)
                {
                    foreach (string processKey in dict.Keys)
                    {
                        CancelProcess(userKey, processKey, false);
                    }
                    dict.Clear();
                }
            }
            _cache.Clear();
        }
    }

    /// <summary>
    /// Loop of the management thread, waking once a second until _stopRequest is set. Only every
    /// tenth wake does a sweep (index 1, 11, 21...), so the first sweep runs after about one second
    /// and later ones about ten seconds apart.
    /// </summary>
    private void Manage()
    {
        int index = 0;
        string[] userKeys;

        Dictionary<string, DVAsyncProcessResult> dict;
        object cs;

        List<string> remove;
        while (!_stopRequest.WaitOne(1000))
        {
            if (1 == (index = (index + 1) % 10))
            {
                lock (_cache)
                {
                    // User keys are copied so the outer lock is not held during the whole sweep; a
                    // user removed in between is skipped below.
                    userKeys = _cache.Keys.ToArray();
                }
                foreach (string userKey in userKeys)
                {
                    lock (_cache)
                    {
                        if (!_cache.TryGetValue(userKey, out dict)) continue;
                        cs = _csUser[userKey];
                    }
                    lock (cs)
                    {
                        // Keys to drop are collected first, because the dictionary cannot change
                        // while it is being enumerated.
                        remove = new List<string>();
                        foreach (string processKey in dict.Keys)
                        {
                            DVAsyncProcessResult result = dict[processKey];
                            DVAsyncStatus status = result.Status;
                            switch (status)
                            {
                                // Failed or cancelled results stay for _errorTimeout seconds after
                                // EndTime so callers can still read them.
                                case DVAsyncStatus.Error:
                                case DVAsyncStatus.Canceled:
                                    {
                                        TimeSpan elapsed = DateTime.Now - result.EndTime;
                                        if (elapsed.TotalSeconds > _errorTimeout)
                                        {
                                            remove.Add(processKey);
                                        }
                                        break;
                                    }
                                case DVAsyncStatus.Completed:
                                    {
                                        string outputPath = result.OutputPath;
                                        // A finished result is dropped once its output file is
                                        // missing.
                                        if (String.IsNullOrEmpty(outputPath) || !File.Exists(outputPath))
                                        {
                                            remove.Add(processKey);
                                        }
                                        break;
                                    }
                                case DVAsyncStatus.Queued:
                                case DVAsyncStatus.Executing:
                                    {
                                        // A long-running result is only asked to cancel here; it
                                        // is dropped by a later sweep once its status has moved to
                                        // a removable state.
                                        TimeSpan elapsed = DateTime.Now - result.StartTime;
                                        if (elapsed.TotalSeconds > _executionTimeout)
                                        {
                                            CancelProcess(userKey, processKey, true);
                                        }
                                        break;
                                    }
                                case DVAsyncStatus.Canceling:
                                    {
                                        TimeSpan elapsed = DateTime.Now - result.StartTime;
                                        // Time allowed for cancelling is counted from StartTime;
                                        // with an execution timeout of 300 and an error timeout of
                                        // 60, an entry still cancelling after 420 seconds is
                                        // dropped.
                                        if (elapsed.TotalSeconds > _executionTimeout + (_errorTimeout * 2))
                                        {
                                            remove.Add(processKey);
                                        }
                                        break;
                                    }
                            }
                        }

                        foreach (string processKey in remove)
                        {
                            dict.Remove(processKey);
                        }
                    }
                }
            }
        }
        _completeEvent.Set();
    }

    /// <summary>
    /// Does nothing while the events from an earlier start still exist, so only one management
    /// thread runs.
    /// </summary>
    public void StartManagementThread()
    {
        if (_stopRequest != null || _completeEvent != null)
            return;

        _stopRequest = new ManualResetEvent(false);
        _completeEvent = new ManualResetEvent(false);

        // Init main thread
        Thread thrManager = new Thread(Manage);
        thrManager.Start();
    }

    /// <summary>
    /// -1 makes WaitOne wait without a time limit.
    /// </summary>
    public void StopManagementThread()
    {
        StopManagementThread(-1);
    }

    /// <summary>
    /// Requires StartManagementThread first, since the events are created there. If the wait times
    /// out, the events are kept, and StartManagementThread keeps doing nothing.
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

    #endregion
}
