/*
 * Interval set of values with no attached data, plus an integer element type whose successor is
 * value + 1, and a Test routine that exercises Add, Merge and ContainsKey.
 */
namespace ZalviRo.dordelix.Collections
{
    public class Intervals<T, TIntervalElement> : IntervalsWithData<T, TIntervalElement, NoIntervalData>
        where TIntervalElement : IIntervalElement<T>, new()
    {
        public static void Test()
        {
            Intervals<int, IntIntervalElement> intervals = new Intervals<int, IntIntervalElement>();
            intervals.Add(6);
            intervals.ToString();
            intervals.Add(7);
            intervals.Add(4);
            intervals.Add(3);
            intervals.GetSortedIntervalsList();
            // After 6, 7, 4 and 3 are added, merging gives [3:4] and [6:7]; adding 5 and merging
            // joins them into [3:7], and 9 stays separate, so ContainsKey(14) is false and
            // ContainsKey(7) is true.
            intervals.Merge();
            intervals.Add(5);
            intervals.Merge();
            intervals.Add(9);
            intervals.Merge();
            intervals.ContainsKey(14);
            intervals.ContainsKey(7);
        }
    }

    public class IntIntervalElement : IntervalElementBase<int>, IIntervalElement<int>
    {
        public override int GetNext(int data)
        {
            return ++data;
        }
        public override int CompareTo(int other)
        {
            if (Data > other) return 1;
            else if (Data < other) return -1;
            else return 0;
        }
    }
}
