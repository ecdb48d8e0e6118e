/*
 * Data attached to an interval; MergeWith combines this value with others into one result.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public interface IIntervalData
    {
        IIntervalData MergeWith(IList<IIntervalData> data);
    }
}
