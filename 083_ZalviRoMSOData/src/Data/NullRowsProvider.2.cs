/*
 * Implements a rows provider that reports the given fields but has no rows: enumeration yields
 * nothing and Dispose does nothing.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Data
{
    public class NullRowsProvider : IRowsProvider, IDisposable
    {
        public NullRowsProvider(Metadata.IFieldInfo[] fields)
        {
            this.Fields = fields;
        }

        public ZalviRo.MS.OData.Metadata.IFieldInfo[] Fields
        {
            get;
            private set;
        }

        public IEnumerable<string[]> AsEnumerable()
        {
            yield break;
        }

        public void Dispose()
        {
            return;
        }
    }
}
