/*
 * Runs the cache cleanup on its own thread and lets callers ask for extra cleanups at given times.
 * GarbageCollector instances share one static GarbageCollectorInternal through a reference count:
 * the first instance creates and starts it, and the last one disposed stops it. The internal
 * thread wakes every second, takes the earliest due time from a sorted schedule and runs
 * Cache.Cleanup. When that due time was a periodic one, it schedules the next periodic run one
 * interval later. User requests go into the same schedule, and due ones right after a run are
 * merged into it.
 */
using ZalviRo.Core;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Threading;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.SqlServer;
using ZalviRo.Data.Reader;
using ZalviRo.D7Sql.Arguments.Execute.Export;
using ZalviRo.TabularData.OrmCache.Config;
using ZalviRo.TabularData.OrmCache.Infrastructure;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Threading;

namespace ZalviRo.TabularData.OrmCache
{
    public class GarbageCollectorInternal : IDisposable
    {
        /// <summary>
        /// Stop sets this event to end the worker loop.
        /// </summary>
        private ManualResetEvent _stopEvent;
        private Thread _thread;

        private object _lockObj = new object();
        /// <summary>
        /// Keys are run times kept in sorted order; the value is true for a user request and false
        /// for a periodic run. Access is guarded by locking the list itself, not _lockObj.
        /// </summary>
        private SortedList<DateTime, bool> _schedules = new SortedList<DateTime, bool>();

        private bool _disposed = false;


        ~GarbageCollectorInternal()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Starts the thread only when the cleanup interval is positive and no thread is running;
        /// otherwise nothing starts and ScheduleCleanup later returns false. The thread is a
        /// foreground thread, so the process does not end until Stop has ended it.
        /// </summary>
        internal void Start(OrmCacheConfig config)
        {
            if (config.Cleanup.IntervalInMinutes > 0)
            {
                lock (_lockObj)
                {
                    if (_thread == null)
                    {
                        _stopEvent = new ManualResetEvent(false);
                        ParameterizedThreadStart ts = new ParameterizedThreadStart(Run);
                        _thread = new Thread(ts);
                        _thread.IsBackground = false;
                        _thread.Start(config);
                    }
                }
            }

        }

        /// <summary>
        /// Signals the thread and forgets it under the lock, but joins outside the lock. The
        /// worker's finally block calls ScheduleCleanup, which takes _lockObj, so joining while
        /// holding the lock could deadlock.
        /// </summary>
        internal void Stop(bool wait = true)
        {
            Thread threadToWaitForFinish = null;

            lock (_lockObj)
            {
                if (_thread != null)
                {
                    _stopEvent.Set();

                    if (wait)
                        threadToWaitForFinish = _thread;

                    _thread = null;
                }
            }

            if (threadToWaitForFinish != null)
                threadToWaitForFinish.Join();
        }

        private void Run(object param)
        {
            OrmCacheConfig config = (OrmCacheConfig)param;
            Cache cache = new Cache(config);
            ILog Log = Cache.OrmCacheLog;

            // The first entry is a periodic one that is due now, so the first cleanup runs about a
            // second after start and begins the periodic chain.
            _schedules.Add(DateTime.Now, false);

            // WaitOne(1000) returns true once Stop sets the event, which ends the loop; otherwise
            // the schedule is checked every second.
            while (!_stopEvent.WaitOne(1000))
            {
                try
                {
                    bool doIt = false;
                    DateTime now = DateTime.Now;
                    Nullable<DateTime> nextLaunch = null;

                    lock (_schedules)
                    {
                        if (_schedules.Count > 0)
                        {
                            KeyValuePair<DateTime, bool> kvp = _schedules.First<KeyValuePair<DateTime, bool>>();

                            // Only the earliest entry is checked. Example with an interval of 60
                            // at 10:00:30, with entries 10:00:00 (periodic), 10:00:10 (user) and
                            // 10:05:00 (user): the periodic entry fires and nextLaunch becomes
                            // 11:00:30. The 10:00:10 request is counted and removed with it, and
                            // 10:05:00 stays because it is not yet due.
                            if (kvp.Key <= now)
                            {
                                if (!kvp.Value)
                                    nextLaunch = now.AddMinutes(config.Cleanup.IntervalInMinutes);

                                _schedules.RemoveAt(0);

                                doIt = true;

                                int count = 0;
                                // Counts the due user requests that follow the fired entry,
                                // stopping at the first periodic entry, so several requests due
                                // together cost one cleanup; periodic entries are never merged
                                // this way.
                                foreach (KeyValuePair<DateTime, bool> kvp2 in _schedules)
                                {
                                    if (!kvp2.Value)
                                        break;

                                    if (kvp2.Key <= now)
                                        count++;
                                }

                                for (int i = 0; i < count; i++)
                                    _schedules.RemoveAt(0);
                            }
                        }
                    }

                    if (doIt)
                    {
                        try
                        {
                            try
                            {
                                if (Log != null)
                                    Log.Info("Tabular Data ORM Cache Cleanup started at: [" + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.fff") + "].");

                                // Cleanup returns the number of expired entries, which picks the
                                // log wording below.
                                int expired = cache.Cleanup(1);

                                if (expired < 1)
                                {
                                    if (Log != null)
                                        Log.InfoFormat("Tabular Data ORM Cache Cleanup: No entry has expired.");
                                }
                                else
                                {
                                    if (Log != null)
                                        Log.InfoFormat("Tabular Data ORM Cache Cleanup: {0} {1} expired.", expired, expired > 1 ? "entries have" : "entry has");
                                }
                            }
                            catch (Exception ex)
                            {
                                if (Log != null)
                                    Log.Error("An error occured in the ORM Cache Cleanup thread: " + ExceptionBase.GetMessage(ex, 3));
                            }
                        }
                        finally
                        {
                            // Because this is in the finally block, the next periodic run is
                            // scheduled even when the cleanup throws. Runs fired by a user request
                            // leave nextLaunch null and schedule nothing.
                            if (nextLaunch != null)
                                this.ScheduleCleanup(nextLaunch.Value, false);

                            if (Log != null)
                                Log.Info("Tabular Data ORM Cache Cleanup ended at: [" + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.fff") + "].");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the cleanup call itself are logged, and the loop goes on to
                    // the next tick.
                    if (Log != null)
                        Log.Error("An error occured in the ORM Cache Cleanup thread: " + ExceptionBase.GetMessage(ex, 3));
                }
            }
        }

        /// <summary>
        /// Returns false when no thread is running. It also returns false when a future user time lies
        /// within 20 s of an already scheduled one, e.g. 10:00:15 against 10:00:00. Times not in
        /// the future and periodic times skip this check.
        /// </summary>
        internal bool ScheduleCleanup(DateTime when, bool userDefined)
        {
            lock (_lockObj)
            {
                if (_thread == null)
                    return false;
            }

            DateTime now = DateTime.Now;
            bool ok = true;

            lock (_schedules)
            {
                if (when > now && userDefined)
                {
                    // The schedule is sorted, so the distance to when first falls and then rises.
                    // The loop stops at the first rise, leaving min as the nearest distance: with
                    // entries 10:00:00 and 10:30:00 and when 10:00:15, min is 15 and the request
                    // is refused.
                    double min = double.MaxValue;

                    foreach (KeyValuePair<DateTime, bool> kvp in _schedules)
                    {
                        TimeSpan ts = kvp.Key - when;
                        double secs = ts.TotalSeconds;
                        secs = Math.Abs(secs);
                        if (secs > min)
                            break;
                        else if (secs < min)
                            min = secs;
                    }

                    if (min < 20.0)
                        ok = false;
                }

                if (ok)
                    this._schedules.Add(when, userDefined);
            }

            return ok;
        }

        /// <summary>
        /// Requests from callers count as user-defined.
        /// </summary>
        internal bool ScheduleCleanup(DateTime when)
        {
            return this.ScheduleCleanup(when, true);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                this.Stop(true);
            }
        }
    }

    public class GarbageCollector : IDisposable
    {
        /// <summary>
        /// Counts live GarbageCollector instances across the process; the single internal collector
        /// exists while the count is above zero.
        /// </summary>
        private static int _refCount = 0;
        private static object _lockObj = new object();
        private static GarbageCollectorInternal __internal_gci = null;

        /// <summary>
        /// Every read and write of the shared collector goes through _lockObj.
        /// </summary>
        private static GarbageCollectorInternal _gci
        {
            get
            {
                lock (_lockObj)
                {
                    return __internal_gci;
                }
            }
            set
            {
                lock (_lockObj)
                {
                    __internal_gci = value;
                }
            }
        }

        private void DisposeGci()
        {
            if (_gci != null)
            {
                _gci.Dispose();
                _gci = null;
            }
        }

        private bool _disposed = false;

        public GarbageCollector(OrmCacheConfig config)
        {
            // Only the instance that takes the count from 0 to 1 creates and starts the collector,
            // after disposing any one left over. Later instances share it, so the config of that
            // first instance is the one used.
            if (1 == Interlocked.Increment(ref _refCount))
            {
                DisposeGci();
                _gci = new GarbageCollectorInternal();
                _gci.Start(config);
            }
        }

        ~GarbageCollector()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Returns false when no collector exists; otherwise the internal collector's check
        /// decides.
        /// </summary>
        public static bool ScheduleCleanup(DateTime when)
        {
            if (_gci == null)
                return false;
            else
                return _gci.ScheduleCleanup(when, true);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;

                // The instance that brings the count back to 0 stops the thread, waits for it and
                // drops the collector. The finalizer path also decrements, so an instance that is
                // never disposed still gives up its count when it is collected.
                if (Interlocked.Decrement(ref _refCount) == 0)
                    this.DisposeGci();
            }
        }
    }
}
