/*
 * Wraps another IRowsProvider2 and passes through only a window of its rows: the first Skip rows
 * are dropped, then at most Top rows are returned before enumeration stops. Fields come straight
 * from the wrapped provider, and disposing this wrapper disposes it too.
 */
using ZalviRo.MS.OData.Metadata;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.MS.OData.Data
{
    public class RowsProvider2SkipAndTopSupport : IRowsProvider2
    {
        private IRowsProvider2 _rowsProvider2;
        public int Skip { get; private set; }
        public int Top { get; private set; }

        public RowsProvider2SkipAndTopSupport(IRowsProvider2 rowsProvider2, int skip, int top)
        {
            _rowsProvider2 = rowsProvider2;
            this.Skip = skip;
            this.Top = top;
        }

        public IFieldInfo[] Fields => _rowsProvider2.Fields;

        /// <summary>
        /// Example: Skip 2 and Top 3 over ten rows yields rows 3, 4 and 5, then breaks, which
        /// disposes the inner enumerator without reading row 6. A Top of zero still yields one row,
        /// because the limit is checked only after a yield.
        /// </summary>
        public IEnumerable<object[]> AsEnumerable()
        {
            int count = 0;
            int returned = 0;
            foreach (var row in _rowsProvider2.AsEnumerable())
            {
                count++;

                if(count > Skip)
                {
                    yield return row;

                    returned++;
                    if (returned >= Top)
                    {
                        break;
                    }
                }
            }
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if(_rowsProvider2 != null)
                {
                    _rowsProvider2.Dispose();
                    _rowsProvider2 = null;
                }

                _disposed = true;
            }
        }
    }
}
