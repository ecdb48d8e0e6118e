/*
 * Interval bound contracts: an element wraps a comparable Data value, computes the successor of a
 * value and tests adjacency; IIntervalElement is an empty marker.
 */
using System;

namespace ZalviRo.dordelix.Collections
{
    public interface IIntervalElement { }

    public interface IIntervalElementBase<T> 
    {
        bool IsNext(T previous);
    }

    public interface IIntervalElement<T>:IIntervalElementBase<T>, IComparable<T>
    {
        T Data { get; set; }
        T GetNext(T data);
    }
}
