/*
 * General interval whose bounds may differ, built either from raw values, each wrapped in a new
 * element, or from existing elements.
 */
namespace ZalviRo.dordelix.Collections
{
    public class Interval<T, TIntervalElement> : IntervalBase<T, TIntervalElement>, IInterval<T, TIntervalElement>
        where TIntervalElement : IIntervalElement<T>, new()
    {
        public Interval(T low, T high)
        {
            TIntervalElement t;
            t = new TIntervalElement();
            t.Data = low;
            Low = t;
            t = new TIntervalElement();
            t.Data = high;
            High = t;
        }

        /// <summary>
        /// Stores the given elements themselves, so a later change to their Data also changes this
        /// interval.
        /// </summary>
        public Interval(TIntervalElement low, TIntervalElement high)
        {
            Low = low;
            High = high;
        }
    }
}
