/*
 * Keeps a set of values as intervals mapped to merge data. Add stores each value as its own
 * single-value interval. Merge sorts the intervals by Low, finds runs where each interval follows
 * the previous one's High by one step, and replaces each run with one new interval that carries
 * the merged data of its members. ContainsKey scans every interval.
 */
using ZalviRo.dordelix.Strings;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviRo.dordelix.Collections
{
    public class IntervalsWithData<T, TIntervalElement, TData> : IIntervals<T, TIntervalElement>
        where TIntervalElement : IIntervalElement<T>, new()
        where TData : IIntervalData, new()
    {
        /// <summary>
        /// Intervals are keys by reference, since the interval types do not override equality; a
        /// new entry's value is default(TData), which is null when TData is a class.
        /// </summary>
        private Dictionary<IInterval<T, TIntervalElement>, IIntervalData> map = new Dictionary<IInterval<T, TIntervalElement>, IIntervalData>();

        public void Add(T data, bool merge)
        {
            // Each call adds a new entry, even for a value that an interval already covers.
            var interval = new SingleValueInterval<T, TIntervalElement>(data);
            map.Add(interval, default(TData));
            if (merge) Merge();
        }

        public void Add(T data)
        {
            Add(data, false);
        }

        public bool ContainsKey(T key)
        {
            foreach (var pair in map)
            {
                if (pair.Key.IsInInterval(key))
                    return true;
            }
            return false;
        }

        public void Merge()
        {
            // Only touching neighbours merge: [3:3] then [4:4] join, but overlapping [3:5] and
            // [4:4] do not, because 4 is not the successor of 5.
            var sorted = GetSortedIntervalsAndDataList();
            var toRemove = new List<IInterval<T, TIntervalElement>>();
            var toAdd = new List<IInterval<T, TIntervalElement>>();

            IInterval<T, TIntervalElement> current = null;
            IInterval<T, TIntervalElement> previous = null;
            // skipFirst stays true while current is still an original interval; the first adjacent
            // neighbour turns current into an IntervalToAdd that collects the run.
            var skipFirst = true;
            var subintervals = new List<IInterval<T, TIntervalElement>>();
            foreach (var sortedInterval in sorted)
            {
                if (current == null)
                {
                    current = sortedInterval.Key;
                }
                else if (sortedInterval.Key.IsNext(previous.High))
                {
                    if (skipFirst)
                    {
                        skipFirst = false;
                        subintervals.Add(current);
                        // Any existing data of the run's first interval replaces the placeholder
                        // at slot 0, so it takes part in the merge.
                        var currentData = map[current];
                        current = new IntervalToAdd(current, new TData());
                        if (currentData != null)
                            (current as IntervalToAdd).AllNonNullElementsDataForMerge[0] = currentData;
                    }
                    if (sortedInterval.Value != null)
                    {
                        (current as IntervalToAdd).AllNonNullElementsDataForMerge.Add(sortedInterval.Value);
                    }
                    else
                    {
                        (current as IntervalToAdd).AllNonNullElementsDataForMerge.Add(new TData());
                    }
                    // Only the new interval's High changes; the original intervals keep their
                    // bounds until they are removed.
                    current.High = sortedInterval.Key.High;
                    subintervals.Add(sortedInterval.Key);
                }
                else
                {
                    // A gap closes the run: the merged interval is queued for adding and its
                    // members for removal.
                    if (!skipFirst)
                    {
                        toAdd.Add(current);
                        toRemove.AddRange(subintervals);
                        subintervals.Clear();
                    }
                    current = sortedInterval.Key;
                    skipFirst = true;
                }
                previous = sortedInterval.Key;
            }
            if (!skipFirst)
            {
                toAdd.Add(current);
                toRemove.AddRange(subintervals);
                subintervals.Clear();
            }
            foreach (var remove in toRemove)
            {
                map.Remove(remove);
            }
            foreach (var add in toAdd)
            {
                // With NoIntervalData, MergeWith returns a new NoIntervalData, so merged intervals
                // get non-null data.
                var newData = (add as IntervalToAdd).MergeData();
                map.Add(add, newData);
            }
        }

        private class MyComparer : IComparer<KeyValuePair<IInterval<T, TIntervalElement>, IIntervalData>>
        {
            public int Compare(KeyValuePair<IInterval<T, TIntervalElement>, IIntervalData> x, KeyValuePair<IInterval<T, TIntervalElement>, IIntervalData> y)
            {
                // Orders by Low only; intervals with equal Low have no defined order, because
                // List.Sort is unstable.
                return x.Key.Low.CompareTo(y.Key.Low.Data);
            }
        }

        class IntervalToAdd : Interval<T, TIntervalElement>
        {
            /// <summary>
            /// Slot 0 holds the first interval's data or a fresh TData; each later slot holds a
            /// joined interval's data, or a fresh TData when it had none.
            /// </summary>
            List<IIntervalData> allNonNullElementsDataForMerge = new List<IIntervalData>();
            public IntervalToAdd(IInterval<T, TIntervalElement> element, TData elementDataToMerge) : base(element.Low, element.High)
            {
                allNonNullElementsDataForMerge.Add(elementDataToMerge);
            }

            public IList<IIntervalData> AllNonNullElementsDataForMerge => allNonNullElementsDataForMerge;
            public IIntervalData MergeData()
            {
                IIntervalData first = allNonNullElementsDataForMerge.FirstOrDefault();
                if (first == null)
                    return default(TData);
                return first.MergeWith(allNonNullElementsDataForMerge.Skip(1).ToList());
            }
        }

        /// <summary>
        /// Counts intervals, not values: after 3, 4 and 5 merge into [3:5], the count is 1.
        /// </summary>
        public int Count => map.Count;

        public IList<IInterval<T, TIntervalElement>> GetSortedIntervalsList()
        {
            return GetSortedIntervalsAndDataList().Select(data => data.Key).ToList();
        }

        public void RemoveIntervals(IList<IInterval<T, TIntervalElement>> toRemove)
        {
            // Matches by reference, so only interval objects taken from this set are removed;
            // absent ones are ignored.
            foreach (var interval in toRemove)
                map.Remove(interval);
        }

        public IList<KeyValuePair<IInterval<T, TIntervalElement>, IIntervalData>> GetSortedIntervalsAndDataList()
        {
            var sorted = this.map.ToList();
            sorted.Sort(new MyComparer());
            return sorted;
        }

        public override string ToString()
        {
            var list = GetSortedIntervalsAndDataList();
            var sb = new StringBuilder();
            var first = true;
            foreach (var interval in list)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(", ");
                }
                sb.Append(interval.Key.ToString());
            }
            return sb.ToString();
        }

    }
}
