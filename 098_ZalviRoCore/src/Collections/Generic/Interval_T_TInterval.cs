/*
 * Contracts for sets of values grouped into intervals. An element has an ordering, a successor
 * through GetNext, and a test of whether it directly follows another through IsNext; an interval
 * has Low and High bounds and a membership test. IIntervals adds keys with an optional merge step,
 * and returns or removes intervals in sorted order.
 */
using System;

namespace ZalviRo.Core.Collections.Generic
{
    public interface IIntervalData
    {
        IIntervalData MergeWith(System.Collections.Generic.IList<IIntervalData> data);
    }

    public interface IIntervalElementBase<T>
    {
        bool IsNext(T previous);
    }

    public interface IIntervalElement<T> : IIntervalElementBase<T>, IComparable<T>
    {
        T Data { get; set; }

        T GetNext(T data);
    }

    public interface IInterval<T, TIntervalElement> : IIntervalElementBase<TIntervalElement>
        where TIntervalElement : IIntervalElement<T>
    {
        TIntervalElement Low { get; set; }
        TIntervalElement High { get; set; }

        bool IsInInterval(T data);
    }

    public interface IIntervals<T, TIntervalElement> where TIntervalElement : IIntervalElement<T>
    {
        bool ContainsKey(T key);

        void Add(T key, bool merge);
        void Add(T key);
        void Merge();

        int Count { get; }

        System.Collections.Generic.IList<IInterval<T, TIntervalElement>> GetSortedIntervalsList();
        void RemoveIntervals(System.Collections.Generic.IList<IInterval<T, TIntervalElement>> toRemove);        
    }
}
