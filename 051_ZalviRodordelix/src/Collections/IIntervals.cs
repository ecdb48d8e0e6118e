/*
 * Contract for a set of values kept as intervals: add single values, optionally merge adjacent
 * ones, test membership, list intervals in sorted order, and remove given intervals.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public interface IIntervals<T, TIntervalElement>
        where TIntervalElement : IIntervalElement<T>
    {
        bool ContainsKey(T key);
        void Add(T key, bool merge);
        void Add(T key);
        void Merge();
        int Count { get; }
        IList<IInterval<T, TIntervalElement>> GetSortedIntervalsList();
        void RemoveIntervals(IList<IInterval<T, TIntervalElement>> toRemove);
    }
}
