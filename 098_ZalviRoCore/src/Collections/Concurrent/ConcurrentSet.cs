using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Collections.Concurrent
{
    /// <summary>
    /// A set backed by ConcurrentDictionary whose byte value is always 0 and carries no meaning.
    /// </summary>
    public class ConcurrentSet<T> : ICollection<T>
    {
        private ConcurrentDictionary<T, byte> _storage;

        public ConcurrentSet()
        {
            _storage = new ConcurrentDictionary<T, byte>();
        }

        /// <summary>
        /// ConcurrentDictionary's collection constructor throws ArgumentException on duplicate
        /// items, so the input must be distinct.
        /// </summary>
        public ConcurrentSet(IEnumerable<T> collection)
        {
            _storage = new ConcurrentDictionary<T, byte>(
                collection.Select(a => new KeyValuePair<T, byte>(a, 0))
            );
        }

        public ConcurrentSet(IEqualityComparer<T> comparer)
        {
            _storage = new ConcurrentDictionary<T, byte>(comparer);
        }

        public ConcurrentSet(IEnumerable<T> collection, IEqualityComparer<T> comparer)
        {
            _storage = new ConcurrentDictionary<T, byte>(
                collection.Select(a => new KeyValuePair<T, byte>(a, 0)),
                comparer
            );
        }

        public ConcurrentSet(int concurrencyLevel, int capacity)
        {
            _storage = new ConcurrentDictionary<T, byte>(concurrencyLevel, capacity);
        }
        
        public ConcurrentSet(int concurrencyLevel, IEnumerable<T> collection, IEqualityComparer<T> comparer)
        {
            _storage = new ConcurrentDictionary<T, byte>(
                concurrencyLevel, collection.Select(a => new KeyValuePair<T, byte>(a, 0)), comparer
            );
        }
        
        public ConcurrentSet(int concurrencyLevel, int capacity, IEqualityComparer<T> comparer)
        {
            _storage = new ConcurrentDictionary<T, byte>(concurrencyLevel, capacity, comparer);
        }
        
        /// <summary>
        /// ConcurrentDictionary.Count takes all internal locks, so frequent calls contend with
        /// writers.
        /// </summary>
        public int Count
        {
            get { return _storage.Count; }
        }

        public void Clear()
        {
            _storage.Clear();
        }

        public bool Contains(T item)
        {
            return _storage.ContainsKey(item);
        }

        public bool TryAdd(T item)
        {
            return _storage.TryAdd(item, 0);
        }

        public bool TryRemove(T item)
        {
            byte value;
            return _storage.TryRemove(item, out value);
        }

        #region ICollection<T> Members

        /// <summary>
        /// Goes through the dictionary's collection Add, which throws ArgumentException when the
        /// item is already present.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            ((ICollection<KeyValuePair<T, byte>>)_storage).Add(new KeyValuePair<T, byte>(item, 0));
        }

        /// <summary>
        /// ConcurrentDictionary enumeration is not a snapshot, so the number of keys written can
        /// differ from an earlier Count.
        /// </summary>
        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            foreach (var i in _storage)
                array[arrayIndex++] = i.Key;
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<T>.Remove(T item)
        {
            return TryRemove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// Keys returns a point-in-time copy, so enumeration never sees later changes.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _storage.Keys.GetEnumerator();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _storage.Keys.GetEnumerator();
        }

        #endregion
    }

    public static class Extensions
    {
        /// <summary>
        /// Discards the removed value and reports only whether the key was present.
        /// </summary>
        public static bool TryRemove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict, TKey key)
        {
            TValue value;
            return dict.TryRemove(key, out value);
        }

        public static bool Contains<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict, TKey key)
        {
            TValue value;
            return dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="set">The dictionary.</param>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="val">The value of the element to add. The value can be null for reference types.</param>
        /// <exception cref="System.ArgumentNullException">The key is null</exception>
        /// <exception cref="System.ArgumentException">An element with the same key already exists in the dictionary</exception>
        public static void Add<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> @set, TKey key, TValue val)
        {
            // Explicit check, so the exception names "key". For value-type keys this never throws.
            if (key == null) throw new System.ArgumentNullException("key", "Value cannot be null.");

            if (!@set.TryAdd(key, val))
                throw new System.ArgumentException("An item with the same key has already been added.", "key");
        }

        /// <summary>
        /// Adds the specified key to the set.
        /// </summary>
        /// <typeparam name="T">The type of the key.</typeparam>
        /// <param name="set">The set.</param>
        /// <param name="key">The key of the element to add.</param>
        /// <exception cref="System.ArgumentNullException">The key is null</exception>
        /// <exception cref="System.ArgumentException">An element with the same key already exists in the set</exception>
        public static void Add<T>(this ConcurrentSet<T> @set, T key)
        {
            if (key == null) throw new System.ArgumentNullException("key", "Value cannot be null.");

            if (!@set.TryAdd(key))
                throw new System.ArgumentException("An item with the same key has already been added.", "key");
        }

        /// <summary>
        /// Removing an absent item is not an error. Only a null item throws.
        /// </summary>
        public static void Remove<T>(this ConcurrentSet<T> @set, T key)
        {
            if (key == null) throw new System.ArgumentNullException("key", "Value cannot be null.");
            
            @set.TryRemove(key);
        }
    }
}
