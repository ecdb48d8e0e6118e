/*
 * Exposes the rows of a DataTable as string arrays, one entry per field, for code that consumes
 * IRowsProvider. Column i of each DataRow is paired with field i purely by position. DBNull
 * becomes null and every other value becomes its ToString text. Disposing the provider also
 * disposes the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Data
{
    public class DataTableRowsProvider : IRowsProvider
    {
        private DataTable _dt = null;
        private FieldInfo[] _fields = null;

        /// <summary>
        /// The provider takes ownership of dt, since Dispose disposes it. fields is copied into a
        /// new array by ToArray, so later changes to the list do not reach Fields.
        /// </summary>
        public DataTableRowsProvider(DataTable dt, IList<FieldInfo> fields)
        {
            _dt = dt;
            _fields = fields.ToArray();
        }

        public IFieldInfo[] Fields
        {
            get
            {
                return _fields;
            }
        }

        public IEnumerable<string[]> AsEnumerable()
        {
            foreach (DataRow row in _dt.Rows)
            {
                string[] strRow = new string[_fields.Length];
                for (int i = 0; i < _fields.Length; i++)
                {
                    var field = _fields[i];
                    dynamic val = row[i];
                    if (val is System.DBNull)
                    {
                        val = null;
                    }
                    else
                    {
                        val = val.ToString();
                    }
                    strRow[i] = val;
                }
                yield return strRow;
            }
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (_dt != null)
                {
                    _dt.Dispose();
                    _dt = null;
                }
                _disposed = true;
            }
        }
    }
}
