/*
 * Bidirectional one-to-one map kept in two dictionaries: _forward maps key to value and _reverse
 * maps value to key. Add, the indexer setter and the removals update both. Forward and Reverse
 * expose each dictionary through an Indexer, and writes through an Indexer touch only one
 * direction.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public class Map<T1, T2> : IMap<T1, T2>
    {
        Dictionary<T1, T2> _forward;
        Dictionary<T2, T1> _reverse;

        public Map()
        {
            _forward = new Dictionary<T1, T2>();
            _reverse = new Dictionary<T2, T1>();
            Forward = new Indexer<T1, T2>(_forward);
            Reverse = new Indexer<T2, T1>(_reverse);
        }

        /// <summary>
        /// Keys use the given comparer; values use the default equality comparer.
        /// </summary>
        public Map(IEqualityComparer<T1> equalityComparer)
        {
            _forward = new Dictionary<T1, T2>(equalityComparer);
            _reverse = new Dictionary<T2, T1>();
            Forward = new Indexer<T1, T2>(_forward);
            Reverse = new Indexer<T2, T1>(_reverse);
        }

        public Map(IEqualityComparer<T1> keyEqualityComparer, IEqualityComparer<T2> valueEqualityComparer)
        {
            _forward = new Dictionary<T1, T2>(keyEqualityComparer);
            _reverse = new Dictionary<T2, T1>(valueEqualityComparer);
            Forward = new Indexer<T1, T2>(_forward);
            Reverse = new Indexer<T2, T1>(_reverse);
        }

        public void Add(T1 t1, T2 t2)
        {
            // Throws, as Dictionary.Add does, if the key is already in _forward or the value is
            // already in _reverse.
            _forward.Add(t1, t2);
            _reverse.Add(t2, t1);
        }

        public Indexer<T1, T2> Forward { get; private set; }
        public Indexer<T2, T1> Reverse { get; private set; }

        public T2 this[T1 index]
        {
            get { return Forward[index]; }
            // Overwriting a key first drops its old pairing and any other key mapped to the value.
            set
            {
                // Example: with a→1 and b→2, setting this[a] = 2 removes a→1 and then b→2, which
                // leaves only a→2 in both directions.
                RemoveKey(index);
                RemoveValue(value);
                Forward[index] = value;
                Reverse[value] = index;
            }
        }

        public bool TryGetValue(T1 key, out T2 value)
        {
            return _forward.TryGetValue(key, out value);
        }

        public bool TryGetKey(T2 value, out T1 key)
        {
            return _reverse.TryGetValue(value, out key);
        }

        public void RemoveKey(T1 key)
        {
            T2 value;
            // A missing key is ignored.
            if (TryGetValue(key, out value))
            {
                _reverse.Remove(value);
            }
            _forward.Remove(key);
        }

        public void RemoveValue(T2 value)
        {
            T1 key;
            if (TryGetKey(value, out key))
            {
                _forward.Remove(key);
            }
            _reverse.Remove(value);
        }

        public void Remove(T1 key)
        {
            RemoveKey(key);
        }

        public ICollection<T1> Keys
        {
            get
            {
                return _forward.Keys;
            }
        }

        public ICollection<T2> Values
        {
            get
            {
                // Returns the mapped values, read from _forward.
                return _forward.Values;
            }
        }
        public void Clear()
        {
            _forward.Clear();
            _reverse.Clear();
        }

        /// <summary>
        /// Wraps one of the two dictionaries; its indexer and TryGetValue are internal, so code
        /// outside this assembly cannot read or write through it.
        /// </summary>
        public class Indexer<T3, T4>
        {
            private Dictionary<T3, T4> _dictionary;
            public Indexer(Dictionary<T3, T4> dictionary)
            {
                _dictionary = dictionary;
            }
            internal T4 this[T3 index]
            {
                get { return _dictionary[index]; }
                // Writes only this dictionary; the opposite direction is not updated.
                set { _dictionary[index] = value; }
            }

            internal bool TryGetValue(T3 index, out T4 ret)
            {
                return _dictionary.TryGetValue(index, out ret);
            }
        }

    }
}
