/*
 * Rows provider that reports the given field list but yields no rows, so callers get an empty
 * result with the right columns; Dispose does nothing.
 */
using ZalviRo.MS.OData.Metadata;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Data
{
    public class NullRowsProvider : IRowsProvider
    {
        public NullRowsProvider(IFieldInfo[] fields)
        {
            Fields = fields;
        }

        public IFieldInfo[] Fields { get; private set; }

        public IEnumerable<string[]> AsEnumerable()
        {
            yield break;
        }

        public void Dispose()
        {
        }
    }
}
