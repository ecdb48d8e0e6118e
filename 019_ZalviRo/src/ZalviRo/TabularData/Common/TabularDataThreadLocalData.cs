/*
 * Exposes per-thread query cancellation through static methods backed by one shared
 * CurrentThreadGuidCache. A thread is identified by its thread-static Guid, and callers may pass
 * another thread's Guid to act on that thread's entry instead. Names of registered data objects
 * are collected per entry. Setting the cancel flag to true looks each name up in the Running
 * Object Table and asks that object to cancel its query, then drops the names that failed. The
 * moniker list is locked on every access because another thread may hold the same entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.TabularData.Common.Caching;
using sqlXLib;
using sqlX.Wrappers.Client;
using System.Runtime.InteropServices;

namespace ZalviRo.TabularData.Common
{
    public class TabularDataThreadLocalData
    {
        [ThreadStatic]
        internal static Guid? CurrentThreadGuid = Guid.NewGuid();
        /// <summary>
        /// Static rather than thread-static, so all threads share one cache and one thread can
        /// reach another's entry by Guid.
        /// </summary>
        internal static CurrentThreadGuidCache MapGuidToCancelFlag = new CurrentThreadGuidCache();

        [ThreadStatic]
        internal static List<ID7Data> D7dataList = new List<ID7Data>();

        public static Guid GetCurrentThreadGuid()
        {
            var cache = MapGuidToCancelFlag.GetOrCreateCurrentThreadGuid();
            return cache.ThreadGuid;
        }

        static CurrentThreadGuidCacheValue GetCurrentThreadGuidCacheValue()
        {
            return MapGuidToCancelFlag.GetOrCreateCurrentThreadGuid();
        }

        static CurrentThreadGuidCacheValue GetCurrentThreadGuidFromCache(Guid? guid = null)
        {
            // With no Guid, the current thread's entry is fetched or created; an explicit Guid
            // must already be cached, and a null lookup raises KeyNotFoundException.
            if (!guid.HasValue)
                return GetCurrentThreadGuidCacheValue();

            var cache = MapGuidToCancelFlag.Lookup(guid.Value);
            if (cache == null)
                throw new KeyNotFoundException("ThreadGuid not found in GetCurrentThreadGuid()");

            return cache;
        }

        public static void SetCancelFlag(bool flag, Guid? guid = null)
        {
            var cache = GetCurrentThreadGuidFromCache(guid);
            cache.CancelFlag = flag;

            // Only setting true triggers cancellation; clearing the flag leaves the registered
            // names untouched.
            if (flag)
        {
                List<string> tempListID7DataObjectsToRemove = new List<string>();

                List<string> monikerNamesSnapshot;
                // The list is copied under the lock so the slow COM calls below run without
                // holding it, and the later removals cannot disturb the loop.
                lock (cache.ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery)
                {
                    monikerNamesSnapshot = cache.ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery.ToList();
                }

                foreach (string d7ObjectMonikerName in monikerNamesSnapshot)
                {
                    try
                    {
                        // Each name gets its own ClientApp, so the Running Object Table reference
                        // is released after every lookup.
                        using (ClientApp myClientApp = new ClientApp())
                        {
                            // Get a pointer to the previously registered D7Data object
                            ID7Data d7DataObject = myClientApp.GetDataObjectFromROT(d7ObjectMonikerName);

                            d7DataObject.CancelQuery(null);
                        }
                    }
                    catch (COMException )
                    {
                        try
                        {
                            tempListID7DataObjectsToRemove.Add(d7ObjectMonikerName);
                        }
                        catch
                        {
                        }
                    }
                    catch (Exception )
                    {
                        try
                        {
                            tempListID7DataObjectsToRemove.Add(d7ObjectMonikerName);
                        }
                        catch
                        {
                        }
                    }
                }

                foreach (string d7ObjectMonikerName in tempListID7DataObjectsToRemove)
                {
                    // Passes the caller's guid through so removal targets the same entry the names
                    // were read from.
                    RemoveID7dataObjectMonikerNameToCancelQuery(d7ObjectMonikerName, guid);
                }
            }
        }

        public static void AddID7dataObjectMonikerNameToCancelQuery(string d7dataObjectMonikerName, Guid? guid = null)
        {
            // Blank names are ignored, so they never reach the cancellation loop.
            if (string.IsNullOrWhiteSpace(d7dataObjectMonikerName)) return;

            var cache = GetCurrentThreadGuidFromCache(guid);
            lock (cache.ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery)
            {
                cache.ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery.Add(d7dataObjectMonikerName);
            }
        }

        public static void RemoveID7dataObjectMonikerNameToCancelQuery(string d7dataObjectMonikerName,Guid? guid = null)
        {
            if (string.IsNullOrWhiteSpace(d7dataObjectMonikerName)) return;

            var cache = GetCurrentThreadGuidFromCache(guid);
            lock (cache.ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery)
            {
                cache.ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery.Remove(d7dataObjectMonikerName);
            }
        }

        public static bool GetCancelFlag(Guid? guid = null)
        {
            // For the current thread an expired entry is replaced first, so this returns false
            // after expiry.
            var cache = GetCurrentThreadGuidFromCache(guid);
            return cache.CancelFlag;
        }

        public void Test()
        {
            // Hands this thread's entry to a worker thread, which sets the flag through this
            // thread's Guid; after Join the same entry is read back here.
            Thread t = new Thread(new ParameterizedThreadStart(ThreadProc));

            bool cancelFlag = GetCancelFlag();

            var cache = GetCurrentThreadGuidCacheValue();
            t.Start(cache);

            t.Join();

            cancelFlag = GetCancelFlag();
        }

        private void ThreadProc(object param)
        {
            var cache = (CurrentThreadGuidCacheValue)param;

            // The worker resolves its own separate entry here; only the passed Guid reaches the
            // caller's entry.
            Guid currentGuid = GetCurrentThreadGuidCacheValue().ThreadGuid;

            bool cancelFlag = GetCancelFlag();
            SetCancelFlag(true, cache.ThreadGuid);
            cancelFlag = GetCancelFlag();

            cancelFlag = GetCancelFlag();
        }
    }
}
