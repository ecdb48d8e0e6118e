/*
 * Wraps another row source and passes on only a window of its object rows. The first Skip rows are
 * dropped, and at most Top of the remaining rows are yielded lazily. Fields comes straight from
 * the wrapped source, and Dispose forwards to that source once.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace ZalviRo.MS.OData.Data
{
    public class RowsProvider2SkipAndTopSupport : IRowsProvider2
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

        public RowsProvider2SkipAndTopSupport(IRowsProvider2 rowsProvider2, int skip, int top)
        {
            _rowsProvider2 = rowsProvider2;
            Skip = skip;
            Top = top;
        }

        public ZalviRo.MS.OData.Metadata.IFieldInfo[] Fields
        {
            get
            {
                return _rowsProvider2.Fields;
            }
        }

        /// <summary>
        /// Every row read is counted. For example, Skip 2 and Top 3 yield rows 3, 4 and 5, then
        /// stop reading. Top is checked only after a yield, so a Top of 0 or below still yields one
        /// row if any remain.
        /// </summary>
        public IEnumerable<object[]> AsEnumerable()
        {
            long matched = 0;
            long counter = 0;

            foreach (object[] row in _rowsProvider2.AsEnumerable())
            {
                counter++;

                if (counter <= Skip)
                {
                    continue;
                }

                yield return row;

                matched++;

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
                if(_rowsProvider2 != null)
                {
                    _rowsProvider2.Dispose();
                    _rowsProvider2 = null;
                }
                _disposed = true;
            }
        }

        private bool _disposed = false;
        private IRowsProvider2 _rowsProvider2;
    }
}
