/*
 * Exposes rows held in a DbDataReader through the IRowsProvider views. Every view uses the same
 * forward-only reader, so the rows can be consumed only once across AsEnumerable, AsDataTable and
 * direct reader use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System.Data.Common;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    internal class RowsProviderWithDbDataReader : IRowsProvider, IDisposable, IRowsProviderWithDbDataReader
    {
        private DbDataReader _reader;
        private DataTable _dt;
        private bool _disposed = false;

        public RowsProviderWithDbDataReader(IEntity entity, DbDataReader reader)
        {
            _reader = reader;
            Entity = entity;
            _dt = Entity.Fields.CreateDataTable();
        }

        public IEntity Entity { get; set; }

        /// <summary>
        /// Copies each record by ordinal into a new row of a DataTable built from the entity
        /// fields, so the reader's columns must line up with those fields. Rows are produced lazily
        /// as the sequence is enumerated.
        /// </summary>
        public IEnumerable<DataRow> AsEnumerable()
        {
            int fieldCount = _reader.FieldCount;

            while (_reader.Read())
            {
                var row = _dt.NewRow();

                for (int i = 0; i < fieldCount; i++)
                    row[i] = _reader.GetValue(i);

                yield return row;
            }
        }

        public DbDataReader AsDbDataReader(bool disposeRowsProviderAtDispose = true)
        {
            return _reader;
        }

        /// <summary>
        /// The table's columns come from the reader's schema, not from the entity fields.
        /// </summary>
        public DataTable AsDataTable()
        {
            var dataTable = new DataTable();
            dataTable.Load(_reader);
            return dataTable;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (_reader != null)
                {
                    _reader.Dispose();
                    _reader = null;
                }
            }
        }

        public System.Data.Common.DbDataReader UnderlyingDbDataReader
        {
            get
            {
                return _reader;
            }
        }
    }
}
