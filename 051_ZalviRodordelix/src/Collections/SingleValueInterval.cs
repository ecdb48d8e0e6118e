/*
 * Interval covering one value, with Low and High both equal to it.
 */
namespace ZalviRo.dordelix.Collections
{
    public class SingleValueInterval<T, TIntervalElement> : IntervalBase<T, TIntervalElement>, IInterval<T, TIntervalElement>
        where TIntervalElement : IIntervalElement<T>, new()
    {
        public SingleValueInterval(T value)
        {
            TIntervalElement t;
            t = new TIntervalElement();
            t.Data = value;
            Low = t;
            t = new TIntervalElement();
            t.Data = value;
            High = t;
        }

        /// <summary>
        /// Uses one element object for both bounds, so changing its Data moves both ends together.
        /// </summary>
        public SingleValueInterval(TIntervalElement value)
        {
            Low = value;
            High = value;
        }
    }
}
