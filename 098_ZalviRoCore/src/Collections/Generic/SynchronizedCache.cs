using System;
using System.Collections.Generic;
using System.Threading;

namespace ZalviRo.Core.Collections.Generic
{
    /// <summary>
    /// Thread-safe Cache: readers share a lock and only a miss, a write or a sweep that finds an
    /// expired entry takes the write lock, so reading-typically callers rarely block each other.
    /// </summary>
    public class SynchronizedCache<TKey, TValue> : Cache<TKey, TValue>, IDisposable where TValue : ICacheExpiration
    {
        private readonly ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public SynchronizedCache(IEqualityComparer<TKey> equalityComparer = null)
            : base(equalityComparer)
        {
        }

        public override void Set(TKey key, TValue value)
        {
            rwLock.EnterWriteLock();
            try { base.Set(key, value); }
            finally { rwLock.ExitWriteLock(); }
        }

        public override void Remove(TKey key)
        {
            rwLock.EnterWriteLock();
            try { base.Remove(key); }
            finally { rwLock.ExitWriteLock(); }
        }

        public override TValue Lookup(TKey key, bool notifyValueUsedIfFound, Func<TKey, TValue> valueFactory)
        {
            // Read path: a live hit is served under the shared lock.
            rwLock.EnterReadLock();
            try
            {
                TValue found;
                if (base.TryGetValue(key, out found) && found != null && !found.HasExpired() && !NeedsSweep())
                {
                    if (notifyValueUsedIfFound)
                    {
                        var updatable = found as ICacheExpiration2;
                        if (updatable != null)
                        {
                            updatable.NotifyValueUsed();
                        }
                    }
                    return found;
                }
            }
            finally { rwLock.ExitReadLock(); }

            rwLock.EnterWriteLock();
            try { return base.Lookup(key, notifyValueUsedIfFound, valueFactory); }
            finally { rwLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Whether the read path must give way to the writing one; a subclass with limits says so
        /// when they are exceeded.
        /// </summary>
        protected virtual bool NeedsSweep()
        {
            return false;
        }

        public override bool TryGetValue(TKey key, out TValue value)
        {
            rwLock.EnterReadLock();
            try { return base.TryGetValue(key, out value); }
            finally { rwLock.ExitReadLock(); }
        }

        public override int Count
        {
            get
            {
                rwLock.EnterReadLock();
                try { return base.Count; }
                finally { rwLock.ExitReadLock(); }
            }
        }

        public override void Clear()
        {
            rwLock.EnterWriteLock();
            try { base.Clear(); }
            finally { rwLock.ExitWriteLock(); }
        }

        public override TValue LookupAndVerifyValue(TKey key, IVerifyCacheValue<TKey, TValue> verifyValue)
        {
            rwLock.EnterWriteLock();
            try { return base.LookupAndVerifyValue(key, verifyValue); }
            finally { rwLock.ExitWriteLock(); }
        }

        public override IList<KeyValuePair<TKey, TValue>> ToList()
        {
            rwLock.EnterReadLock();
            try { return base.ToList(); }
            finally { rwLock.ExitReadLock(); }
        }

        /// <summary>
        /// Sweeps expired entries now, without waiting for the next lookup.
        /// </summary>
        public virtual void RemoveExpired()
        {
            rwLock.EnterWriteLock();
            try { RemoveOld(); }
            finally { rwLock.ExitWriteLock(); }
        }
    }
}
