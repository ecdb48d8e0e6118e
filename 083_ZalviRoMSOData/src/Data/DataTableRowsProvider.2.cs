/*
 * Exposes a DataTable's rows as string arrays, together with the field metadata the provider was
 * built with. AsEnumerable is lazy and reads each row's columns by position, one per field,
 * turning DBNull into null and any other value into its ToString text. Dispose releases the table
 * once and then clears the reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.Edm.Library;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Data
{
    public class DataTableRowsProvider : IRowsProvider, IDisposable
    {
        private DataTable _dt;
        private FieldInfo[] _fields;
        private bool _disposed;

        public DataTableRowsProvider(DataTable dt, IList<FieldInfo> fields)
        {
            _dt = dt;
            // Copying into an array means later changes to the caller's list do not alter Fields.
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
                string[] oneRow = new string[_fields.Length];
                for (int i = 0; i < _fields.Length; i++)
                {
                    FieldInfo fieldInfo = _fields[i];
                    // Column i is read by position, so the table's columns must follow the field
                    // order and there must be at least as many columns as fields.
                    dynamic value = row[i];
                    if (value is DBNull)
                    {
                        value = null;
                    }
                    else
                    {
                        value = value.ToString();
                    }
                    oneRow[i] = value;
                }
                // Rows are read during enumeration, not when the provider is constructed.
                yield return oneRow;
            }
        }

        public virtual void Dispose()
        {
            // The flag makes repeated Dispose calls harmless.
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
