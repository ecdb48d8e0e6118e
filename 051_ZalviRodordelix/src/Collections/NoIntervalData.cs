/*
 * Placeholder interval data: merging ignores the inputs and returns a fresh instance.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public class NoIntervalData : IIntervalData
    {
        public IIntervalData MergeWith(IList<IIntervalData> data)
        {
            return new NoIntervalData();
        }
    }
}
