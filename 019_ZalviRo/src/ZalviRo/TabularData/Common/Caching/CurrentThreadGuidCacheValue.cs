/*
 * Keeps one cache entry per thread, keyed by a Guid held in thread-static storage; each entry
 * carries a cancel flag and a list of moniker names. GetOrCreateCurrentThreadGuid gives the thread
 * a Guid on first use, then replaces a missing or expired entry with a fresh one whose flag is
 * false.
 */
using ZalviRo.Core.Collections.Generic;
using System;
using System.Collections.Generic;

namespace ZalviRo.TabularData.Common.Caching
{
    class CurrentThreadGuidCache : SynchronizedCache<Guid, CurrentThreadGuidCacheValue>
    {
        void CurrentThreadGuidCache_OnValueRemoved(object sender, ICacheEventArgs<Guid, CurrentThreadGuidCacheValue> e)
        {
        }

        public CurrentThreadGuidCacheValue GetOrCreateCurrentThreadGuid()
        {
            var guid = TabularDataThreadLocalData.CurrentThreadGuid;
            // The thread-static initializer runs on only one thread, so every other thread starts
            // with null here and gets its own Guid.
            if (guid == null)
                TabularDataThreadLocalData.CurrentThreadGuid = guid = Guid.NewGuid();

            CurrentThreadGuidCacheValue cache;

            // An expired entry is replaced, not renewed, so its flag and registered names are
            // lost.
            if (!this.TryGetValue(guid.Value, out cache) || cache.HasExpired())
            {
                cache = new CurrentThreadGuidCacheValue
                {
                    ThreadGuid = guid.Value,
                    CancelFlag = false
                };

                this.Set(guid.Value, cache);
            }

            return cache;
        }
    }

    class CurrentThreadGuidCacheValue : CacheExpiration<Guid, CurrentThreadGuidCacheValue>
    {
        public CurrentThreadGuidCacheValue()
            : base(10, 10)
        {
        }

        public Guid ThreadGuid { get; set; }
        public bool CancelFlag { get; set; }
        public List<string> ListOfID7DataMonikersToCancelTheUnderlyingDatabaseQuery { get; private set; } = new List<string>();

    }
}
