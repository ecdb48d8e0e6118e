/*
 * Presents a RowsProvider as a forward-only DbDataReader. At construction it prepares the
 * provider's empty DataTable to derive the schema table, starts enumerating rows, and snapshots
 * the entity comment and the per-field comments and lengths. Read checks a thread-local cancel
 * flag, then advances the enumerator. Value reads index into the current DataRow and adjust
 * DateTime values for time-only fields and for years before 1753. Close can dispose the rows
 * provider, and in every case drops the reference to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Common;
using ZalviRo.Data.Reader;

namespace ZalviRo.TabularData.Data.Infrastructure
{
    class TabularDataReader : DbDataReaderBase, ITabularDataReader
    {
        private IRowsProvider _rowsProvider;
        bool _disposeRowsProviderAtDispose;

        private DataTable _dt;
        private DataTable _schemaTable;
        System.Collections.Generic.IEnumerator<System.Data.DataRow> _enumerator;
        private string[] _fieldComments;
        private int[] _fieldMaxLengths;



        public TabularDataReader(RowsProvider rowsProvider, bool disposeRowsProviderAtDispose = false)
        {
            _rowsProvider = rowsProvider;
            _disposeRowsProviderAtDispose = disposeRowsProviderAtDispose;
            _dt = rowsProvider.GetDataTable();
            // The schema comes from a reader over the prepared but empty table, so column types
            // match the DataTable built from the entity's fields.
            _schemaTable = _dt.CreateDataReader().GetSchemaTable();
            _enumerator = rowsProvider.AsEnumerable().GetEnumerator();
            this.SourceObjectComment = _rowsProvider.Entity.Comment;
            // Comments and lengths are taken in field order, the same order used to build the
            // table's columns, so ordinal i lines up with column i.
            _fieldComments = _rowsProvider.Entity.Fields.Select(data => data.Comment).ToArray();
            _fieldMaxLengths = _rowsProvider.Entity.Fields.Select(data => data.Length).ToArray();
        }

        protected override System.Data.DataTable doGetSchemaTable()
        {
            return _schemaTable;
        }

        protected override object doGetData(int i)
        {
            // Needs a prior Read that returned true, so that Current points at a row.
            object val = _enumerator.Current[i];
            if (val is DateTime)
            {
                DateTime dt = (val as DateTime?).Value;
                // For a time field, any year becomes 1900 while month, day and time of day are
                // kept. For other fields, only years below 1753 are raised to 1753 in the same
                // way.
                if (_rowsProvider.Entity.Fields[i].IsTime)
                    val = new DateTime(1900, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                else
                if (dt.Year < 1753) //SQL's datetime does not support time less than 1753-01-01.
                    val = new DateTime(1753, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            }
            return val;
        }

        public override bool Read()
        {
            // Cancellation is checked once per row, before advancing, and surfaces as
            // OperationCanceledException.
            if (TabularDataThreadLocalData.GetCancelFlag())
                throw new OperationCanceledException();

            return _enumerator.MoveNext();
        }
        bool _disposed = false;
        public override void Close()
        {
            base.Close();

            // After Close, RowsProvider returns null. A failing Dispose is swallowed, so it does
            // not make Close throw.
            if (_rowsProvider != null)
            {
                if (_disposeRowsProviderAtDispose)
                {
                    //Cleanup...
                    try
                    {
                        _rowsProvider.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
                _rowsProvider = null;
            }

            

        }



        public override Type GetFieldType(int i)
        {
            // Reads the type from the DataType column of schema row i.
            return (Type)_schemaTable.Rows[i]["DataType"];
        }

        public IRowsProvider RowsProvider
        {
            get { return _rowsProvider; }
        }

        public string SourceObjectComment
        {
            get;
            private set;
        }

        public string GetComment(int i)
        {
            return _fieldComments[i];
        }

        public int GetMaxLength(int i)
        {
            return _fieldMaxLengths[i];
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!_disposed)
            {
                _disposed = true;
            }
        }
    }
}
