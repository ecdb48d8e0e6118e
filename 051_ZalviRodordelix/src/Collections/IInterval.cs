/*
 * Interval with Low and High bound elements, a membership test for raw values, and an inherited
 * adjacency test.
 */
namespace ZalviRo.dordelix.Collections
{
    public interface IInterval<T, TIntervalElement> : IIntervalElementBase<TIntervalElement>
        where TIntervalElement : IIntervalElement<T>
    {
        TIntervalElement Low { get; set; }
        TIntervalElement High { get; set; }

        bool IsInInterval(T data);
    }
}
