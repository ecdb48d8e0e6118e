/*
 * Exposes a query's result as a forward-only data reader. The constructor fetches the data
 * quietly, builds one field and one schema row per column, and keeps the data and column objects
 * until Close releases them. On its first call, Read registers the data's moniker name so the
 * query can be cancelled, then starts the row enumeration; it counts each row it returns.
 * doGetData adjusts time and string values of the current row, and Close aborts an unfinished row
 * read before releasing the data.
 */
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata;
using ZalviRo.TabularData.Metadata;
using d7vnrtEXLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ZalviRo.TabularData.Common;
using ZalviRo.TabularData.Provider;
using ZalviRo.Data.Reader;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
    internal class QueryDataReader : ZalviRo.Data.Reader.DbDataReaderBase
    {
        private ZalviRo.TabularData.Metadata.IFieldInfo[] _fields;

        private IZalviRoData _data;
        private IZalviRoColumns _columns;

        /// <summary>
        /// Set on the first Read, so doGetData may only be called after Read has returned true.
        /// </summary>
        private IEnumerator<object[]> _enumerator;
        /// <summary>
        /// Together, _first and _finished tell Close whether reading started but did not finish,
        /// which is the case where the pending row must be aborted.
        /// </summary>
        private bool _first = true;
        private bool _finished = false;
        private int _count = 0;

        private ZalviRo.Data.Reader.SchemaTable _schemaTable;

        public int RowsReadCount => _count;

        public QueryDataReader(IQuery query)
        {
            // Only the source object is released at the end of the constructor; its data and
            // columns stay referenced in fields for reading.
            var _source = query.GetData2(ensureQuietMode: true);
            _data = _source.Data;
            _columns = _data.Columns;

            try
            {
                var fields = new List<ZalviRo.TabularData.Metadata.IFieldInfo>();
                // Passed by reference so FromIZalviRoColumn creates the set once and every later
                // column sees earlier names, which keeps duplicate headings unique across the
                // whole query.
                ISet<string> existingFieldNames = null;

                for (int i = 0; i < _columns.Count; i++)
                {
                    var column = _columns[i];

                    var field = Metadata.FieldInfo.FromIZalviRoColumn(entity: null,
                                                                  column: column,
                                                                  existingFieldNames: ref existingFieldNames);
                    fields.Add(field);

                    if (System.Runtime.InteropServices.Marshal.IsComObject(column)) Marshal.FinalReleaseComObject(column);
                    column = null;
                }

                _fields = fields.ToArray();

                BuildSchemaTable();
            }
            finally
            {
                // This runs even if building the fields throws, but _data and _columns stay set
                // until Close.
                if (System.Runtime.InteropServices.Marshal.IsComObject(_source)) Marshal.FinalReleaseComObject(_source);
                _source = null;
            }
        }

        protected override DataTable doGetSchemaTable()
        {
            return _schemaTable;
        }

        protected override object doGetData(int ordinal)
        {
            var cell = _enumerator.Current[ordinal];
            object result;
            // The cast assumes every field came from FromIZalviRoColumn, which always builds a
            // QueryFieldInfo.
            var zalviRoDataType = ((Metadata.QueryFieldInfo)_fields[ordinal]).ZalviRoDataType;

            // Time values get a fixed date: for example, 14:30:05.250 on any day becomes
            // 1753-01-01 14:30:05.250.
            if (zalviRoDataType == tagZalviRoDataType.d7tTime)
            {
                if (cell == null)
                {
                    result = null;
                }
                else
                {
                    var time = (DateTime?)cell;
                    result = new DateTime(year: 1753,
                                          month: 1,
                                          day: 1,
                                          hour: time.Value.Hour,
                                          minute: time.Value.Minute,
                                          second: time.Value.Second,
                                          millisecond: time.Value.Millisecond);
                }
            }
            else
            {
                // Strings are passed to SmartSubString with start 0 and the field's Length only
                // when that Length is positive. Null, DBNull and non-string values pass through
                // unchanged.
                if (cell != null && cell != DBNull.Value && _fields[ordinal].Type == typeof(string) && _fields[ordinal].Length > 0)
                {
                    var str = cell.ToString();
                    var maxLength = _fields[ordinal].Length;

                    result = ZalviRo.Core.Strings.Extensions.SmartSubString(str, 0, maxLength);
                }
                else
                {
                    result = cell;
                }
            }

            return result;
        }

        public override bool Read()
        {
            // Once the end has been reached, further calls return false without touching the
            // enumerator.
            if (_finished)
                return false;

            if (_first)
            {
                _first = false;

                // Registration happens once, just before the first row is fetched.
                var monikerName = ((IZalviRoData3)_data).GetID7DataMonikerName(null);
                TabularDataThreadLocalData.AddID7dataObjectMonikerNameToCancelQuery(monikerName);

                _enumerator = Extensions.AsEnumerable(_data).GetEnumerator();
                if (!_enumerator.MoveNext())
                {
                    _finished = true;
                    return false;
                }
            }
            else
            {
                if (!_enumerator.MoveNext())
                {
                    _finished = true;
                    return false;
                }
            }

            // _count, exposed as RowsReadCount, counts only the calls where Read returned true.
            _count++;
            return true;
        }

        public override void Close()
        {
            // The base Close runs before the COM objects are released.
            base.Close();

            if (_columns != null)
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(_columns)) Marshal.FinalReleaseComObject(_columns);
                _columns = null;
            }

            if (_data != null)
            {
                // Reading started but the enumeration did not reach its end, so the pending row is
                // aborted before the data is released. A reader that read nothing, or read every
                // row, skips this step.
                if (!_first && !_finished)
                {
                    _data.AbortRow();
                }

                if (System.Runtime.InteropServices.Marshal.IsComObject(_data)) Marshal.FinalReleaseComObject(_data);
                _data = null;
            }
        }

        private void AddColumn(int index)
        {
            var fieldInfo = _fields[index];

            // Retrieve column names from the DataTable
            var csEx = _schemaTable.SchemaTableColumns;
            var type = fieldInfo.Type;
            // The SQL type is derived from the .NET type, and the provider type from that SQL
            // type.
            var sqlType = Converter.SystemTypeToSqlType(type);

            var providerType = Converter.SqlTypeToSqlDbType(sqlType);

            var size = fieldInfo.Length;

            var row = _schemaTable.NewRow();
            row[csEx.ColumnName] = fieldInfo.Name;
            row[csEx.ColumnOrdinal] = index;
            row[csEx.ColumnSize] = size;
            row[csEx.DotNetType] = type;
            row[csEx.DataType] = type;
            row[csEx.ProviderSpecificDataType] = sqlType;
            row[csEx.NonVersionedProviderType] = type;
            row[csEx.ProviderType] = type;
            row[csEx.DataTypeName] = type.ToString();
            // NumericPrecision and NumericScale are fixed values for every column, and AllowDBNull
            // is true for all columns.
            row[csEx.NumericPrecision] = 255;
            row[csEx.NumericScale] = 0;
            row[csEx.AllowDBNull] = true;
            row[csEx.IsLong] = false;
            row[csEx.IsUnique] = false;
            row[csEx.IsRowVersion] = false;
            row[csEx.IsReadOnly] = false;
            row[csEx.IsColumnSet] = false;
            row[csEx.BaseColumnName] = fieldInfo.Name;

            _schemaTable.Rows.Add(row);

            // AcceptChanges marks the new row as unchanged, so the schema table holds no pending
            // changes.
            row.AcceptChanges();
        }

        private void BuildSchemaTable()
        {
            // The table uses invariant culture. Rows are added in field order, so each row's index
            // matches its ordinal, which means this must run after _fields is set.
            _schemaTable = new SchemaTable()
            {
                Locale = CultureInfo.InvariantCulture
            };

            for (int i = 0; i < _fields.Length; i++)
            {
                AddColumn(i);
            }
        }
    }
}
