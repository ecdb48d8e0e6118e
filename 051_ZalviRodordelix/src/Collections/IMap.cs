/*
 * Two-way map contract: lookup by key or by value, removal from either side, and Keys and Values
 * views.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public interface IMap<T1, T2>
    {
        T2 this[T1 key] { get; set; }
        void Add(T1 key, T2 value);
        bool TryGetValue(T1 key, out T2 value);
        bool TryGetKey(T2 key, out T1 value);
        void RemoveKey(T1 key);
        void RemoveValue(T2 key);
        void Remove(T1 key);
        ICollection<T1> Keys { get; }
        ICollection<T2> Values { get; }
        void Clear();
    }
}
