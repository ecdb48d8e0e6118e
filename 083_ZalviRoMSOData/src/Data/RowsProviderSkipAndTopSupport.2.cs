/*
 * Applies the same windowing as the object-row wrapper, but over string rows from an
 * IRowsProvider. Rows are counted as they are read, the first Skip are passed over, and at most
 * Top of the rest are yielded lazily. Fields and Dispose go straight to the wrapped provider.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace ZalviRo.MS.OData.Data
{
    public class RowsProviderSkipAndTopSupport : IRowsProvider
    {
        public int Skip
        {
            get;
            private set;
        }

        public int Top
        {
            get;
            private set;
        }

        public RowsProviderSkipAndTopSupport(IRowsProvider rowsProvider, int skip, int top)
        {
            _rowsProvider = rowsProvider;
            Skip = skip;
            Top = top;
        }

        #region IRowsProvider members
        public ZalviRo.MS.OData.Metadata.IFieldInfo[] Fields
        {
            get
            {
                return _rowsProvider.Fields;
            }
        }

        public IEnumerable<string[]> AsEnumerable()
        {
            long matched = 0;
            long counter = 0;

            foreach (string[] row in _rowsProvider.AsEnumerable())
            {
                counter++;

                // A Skip of zero or below skips nothing, because the counter is already 1 for the
                // first row.
                if (counter <= Skip)
                {
                    continue;
                }

                yield return row;

                matched++;

                // The break stops reading the wrapped source, so with Top 2 no third row is
                // pulled. A Top of 0 still lets one row through, since the check comes after the
                // yield.
                if (matched >= Top)
                {
                    break;
                }
            }
        }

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
        #endregion

        private bool _disposed = false;
        private IRowsProvider _rowsProvider;

    }
}
