/*
 * Keeps values that carry their own expiration in a dictionary and drops the ones that have
 * expired. RemoveOld does this at the start of every Lookup, and also after Set when
 * RemoveOldAtSet is on. Subscribers get OnValueAdded from Set and OnValueUsed from Lookup on a
 * hit. OnValueRemoved fires from Remove, from purges, from Clear and from Dispose. TryGetValue,
 * Count and ToList read the map without purging, so they can still see expired entries.
 * LookupAndVerifyValue adds an outside verifier on top of the expiration check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
    public class Cache<TKey, TValue> : ICache<TKey, TValue>, IDisposable where TValue : ICacheExpiration
    {
        #region Data

        /// <summary>
        /// Backs every member. An entry stays here until a purge, Remove or Clear drops it, even
        /// after its expiration has passed.
        /// </summary>
        private Dictionary<TKey, TValue> map;

        #endregion Data

        #region Events

        public event ValueAddedHandler<TKey, TValue> OnValueAdded;

        public event ValueRemovedHandler<TKey, TValue> OnValueRemoved;

        public event ValueUsedHandler<TKey, TValue> OnValueUsed;

        #endregion Events

        #region Contruction and Initialization

        /// <summary>
        /// When false, purging waits for the next Lookup.
        /// </summary>
        public bool RemoveOldAtSet { get; set; }

        /// <summary>
        /// With a null comparer, the dictionary uses the default equality comparer for TKey.
        /// </summary>
        public Cache(IEqualityComparer<TKey> equalityComparer = null)
        {
            map = new Dictionary<TKey, TValue>(equalityComparer);
        }

        #endregion Contruction and Initialization

        #region Properties and methods
        /// <summary>
        /// LookupAndVerifyValue falls back to this verifier when the caller passes null. If this is
        /// null too, no extra check runs.
        /// </summary>
        public IVerifyCacheValue<TKey, TValue> DefaultVerifyCacheValue { get; set; }

        public virtual void Set(TKey key, TValue value)
        {
            map[key] = value;
            // The added event fires before the purge. So with RemoveOldAtSet, a value that is
            // already past its expiration is reported as added and then removed in the same call.
            // Overwriting a key raises only the added event, for the new value.
            if(OnValueAdded != null)
            {
                OnValueAdded(this, new CacheEventArgs<TKey, TValue>() { Key = key, Value = map[key] });
            }

            if(RemoveOldAtSet)
            {
                RemoveOld();
            }
        }

        public virtual void Remove(TKey key)
        {
            // The removal event reads the value by key while the entry is still in the map.
            if(OnValueRemoved != null)
            {
                OnValueRemoved(this, new CacheEventArgs<TKey, TValue>() { Key = key, Value = map[key] });
            }

            map.Remove(key);
        }

        /// <summary>
        /// Purges first, so an expired entry is never returned. On a miss, the factory result is
        /// stored straight into the map, with no OnValueAdded and no RemoveOldAtSet purge, and is
        /// then handled like a hit. On a miss without a factory, it returns default(TValue) and
        /// raises no event.
        /// </summary>
        public virtual TValue Lookup(TKey key, bool notifyValueUsedIfFound, Func<TKey, TValue> valueFactory)
        {
            RemoveOld();

            TValue value;
            if(!map.TryGetValue(key, out value))
            {
                if(valueFactory == null)
                {
                    value = default(TValue);
                }
                else
                {
                    value = valueFactory(key);
                    map[key] = value;
                }
            }

            if(value != null)
            {
                if(notifyValueUsedIfFound)
                {
                    // Only values that also implement ICacheExpiration2 get their expiration
                    // extended. OnValueUsed below is raised whatever the flag says.
                    var cacheValueWithUpdatableExpiration = value as ICacheExpiration2;
                    if(cacheValueWithUpdatableExpiration != null)
                    {
                        cacheValueWithUpdatableExpiration.NotifyValueUsed();
                    }
                }

                if(OnValueUsed != null)
                {
                    OnValueUsed(this, new CacheEventArgs<TKey, TValue>() { Key = key, Value = value });
                }
            }

            return value;
        }

        /// <summary>
        /// The overloads chain down to the full Lookup. Lookup(key) ends in notify true with no
        /// factory, so the indexer getter extends expirations.
        /// </summary>
        public virtual TValue Lookup(TKey key, Func<TKey, TValue> valueFactory)
        {
            return Lookup(key, true, valueFactory);
        }

        public virtual TValue Lookup(TKey key, bool notifyValueUsedIfFound)
        {
            return Lookup(key, notifyValueUsedIfFound, null);
        }

        public virtual TValue Lookup(TKey key)
        {
            return Lookup(key, null);
        }

        /// <summary>
        /// Unlike Lookup, there is no purge here.
        /// </summary>
        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            return map.TryGetValue(key, out value);
        }

        public virtual TValue this[TKey key]
        {
            get
            {
                return Lookup(key);
            }
            set
            {
                Set(key, value);
            }
        }

        public virtual int Count
        {
            get
            {
                return map.Count;
            }
        }

        public virtual void Clear()
        {
            if(OnValueRemoved != null)
            {
                // Handlers run while the dictionary is being enumerated, so a handler that changes
                // this cache makes the loop throw.
                foreach(var entry in map)
                {
                    OnValueRemoved(this, new CacheEventArgs<TKey, TValue>() { Key = entry.Key, Value = entry.Value });
                }
            }
            map.Clear();
        }

        public virtual TValue LookupAndVerifyValue(TKey key, IVerifyCacheValue<TKey, TValue> verifyValue)
        {
            // A full Lookup: it purges, notifies use and raises OnValueUsed before the verifier is
            // asked. A value the verifier rejects is removed, with OnValueRemoved, and default is
            // returned.
            TValue value = Lookup(key);

            if(value != null)
            {
                if(verifyValue == null)
                {
                    verifyValue = DefaultVerifyCacheValue;
                }

                if(verifyValue != null && verifyValue.HasExpired(key, value))
                {
                    Remove(key);
                    value = default(TValue);
                }
            }

            return value;
        }


        protected virtual void RemoveOld()
        {
            // Expired entries are collected first and removed in a second pass, because removing
            // from a Dictionary while enumerating it throws.
            var mapCopy = new List<KeyValuePair<TKey, TValue>>();
            foreach(var data in map)
            {
                if(data.Value.HasExpired())
                {
                    mapCopy.Add(data);
                }
            }

            foreach(var data in mapCopy)
            {
                if(OnValueRemoved != null)
                {
                    OnValueRemoved(this, new CacheEventArgs<TKey, TValue>() { Key = data.Key, Value = data.Value });
                }

                map.Remove(data.Key);
            }
        }

        public virtual void Dispose()
        {
            // Disposing means OnValueRemoved fires for every remaining entry.
            Clear();
        }

        public virtual IList<KeyValuePair<TKey, TValue>> ToList()
        {
            // A new list, so later changes to the cache don't show in it.
            return map.ToList();
        }

        #endregion Properties and methods
    }
}
