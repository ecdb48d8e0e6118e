/*
 * Shared behavior of intervals: an inclusive membership test, an adjacency test against a
 * preceding element, and a "[low:high]" text form.
 */
using System;

namespace ZalviRo.dordelix.Collections
{
    public abstract class IntervalBase<T, TIntervalElement>
        where TIntervalElement : IIntervalElement<T>, new()
    {
        public TIntervalElement Low { get; set; }
        public TIntervalElement High { get; set; }

        public bool IsNext(TIntervalElement previous)
        {
            // True when this interval's Low is the successor of previous's Data; for integers, Low
            // 5 follows previous 4.
            return Low.IsNext(previous.Data);
        }

        public bool IsInInterval(T data)
        {
            // Both ends are inclusive: [3:7] contains 3 and 7.
            return Low.CompareTo(data) <= 0 && High.CompareTo(data) >= 0;
        }

        static string TToString(T t)
        {
            if (t == null)
                return "null";
            return t.ToString();
        }

        public override string ToString()
        {
            return "[" + TToString(Low.Data) + ":" + TToString(High.Data) + "]";
        }
    }
}
