/*
 * Base for interval bound elements over T that also exposes object-typed versions of the element
 * and comparison interfaces; each one casts its argument to T and forwards to the typed members.
 */
using System;

namespace ZalviRo.dordelix.Collections
{
    public abstract class IntervalElementBase<T> : IIntervalElement, IIntervalElement<object>, IIntervalElementBase<object>, IComparable<object>, IComparable
    {
        public T Data { get; set; }

        public abstract T GetNext(T data);
        public abstract int CompareTo(T y);

        object IIntervalElement<object>.Data { get => Data; set => Data = (T) value; }

        public bool IsNext(T previous)
        {
            // Adjacency means Data equals the successor of previous: with integer Data 5 and
            // previous 4, GetNext(4) is 5 and CompareTo returns 0.
            return (0 == CompareTo(GetNext(previous)));
        }
        bool IIntervalElementBase<object>.IsNext(object previous)
        {
            return IsNext((T)previous);
        }

        object IIntervalElement<object>.GetNext(object data)
        {
            return GetNext((T)data);
        }
        public bool IsNext(object previous)
        {
            return IsNext((T)previous);
        }
        int IComparable.CompareTo(object obj)
        {
            // obj must be an IIntervalElement<T>, and this must implement IComparable<T>, as
            // IntIntervalElement does through IIntervalElement<int>; the comparison uses obj's
            // Data.
            var casted = obj as IIntervalElement<T>;
            return (this as IComparable<T>).CompareTo(casted.Data);
        }

        /// <summary>
        /// Elements route through the non-generic CompareTo; data values are compared directly.
        /// </summary>
        int IComparable<object>.CompareTo(object obj)
        {
            if (obj is IIntervalElement<T>)
                return ((IComparable)this).CompareTo(obj);
            return CompareTo((T)obj);
        }
    }
}
