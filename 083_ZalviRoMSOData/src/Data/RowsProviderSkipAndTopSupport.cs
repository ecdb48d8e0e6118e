/*
 * Applies the same skip-and-take window as the object-row variant, but to an IRowsProvider of
 * string rows. Rows are counted from one, those numbered at or below Skip are dropped, and
 * enumeration ends once Top rows have been yielded. Disposing the wrapper disposes the wrapped
 * provider.
 */
using ZalviRo.MS.OData.Metadata;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.MS.OData.Data
{
    public class RowsProviderSkipAndTopSupport : IRowsProvider
    {
        private IRowsProvider _rowsProvider;
        public int Skip { get; private set; }
        public int Top { get; private set; }

        public RowsProviderSkipAndTopSupport(IRowsProvider rowsProvider, int skip, int top)
        {
            _rowsProvider = rowsProvider;
            this.Skip = skip;
            this.Top = top;
        }

        public IFieldInfo[] Fields => _rowsProvider.Fields;

        /// <summary>
        /// Work is lazy: nothing is read from the wrapped provider until the caller iterates. With
        /// Skip 0 and Top 1 only the first row is produced, and a negative Skip drops nothing.
        /// </summary>
        public IEnumerable<string[]> AsEnumerable()
        {
            int count = 0;
            int returned = 0;
            foreach (var row in _rowsProvider.AsEnumerable())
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
                if(_rowsProvider != null)
                {
                    _rowsProvider.Dispose();
                    _rowsProvider = null;
                }

                _disposed = true;
            }
        }
    }
}
