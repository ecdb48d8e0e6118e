using System.Collections.Generic;

namespace ZalviRo.Server.Metrics
{
    /// <summary>A MapKeyToExpandoObjectBase whose groups are listed in key order.</summary>
    public class MapSortedKeyToExpandoObject : MapKeyToExpandoObjectBase
    {
        public MapSortedKeyToExpandoObject()
            : base(new SortedDictionary<string, object>())
        {
        }
    }
}
