using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Google.Apis.Bigquery.v2.Data;
using ZalviRo.Google.BigQuery.InfraStructure;

namespace ZalviRo.Google.BigQuery.Query
{
    /// <summary>
    /// Forward-only reader over the rows of a query answer or of a table. Values come typed by the
    /// field's BigQuery type: INTEGER as long, FLOAT as double, BOOLEAN as bool, TIMESTAMP as a
    /// local DateTime (or text when treatDateTimeAsVarChar), the rest as string; NULL as DBNull.
    /// RECORD fields are flattened into their leaf columns, as Schema.Misc.BuildSchema lists them.
    /// </summary>
    internal class BQDataReader : DbDataReader
    {
        private readonly IQueryResponse response;
        private readonly bool treatDateTimeAsVarChar;
        private readonly CommandBehavior commandBehavior;
        private readonly List<TableFieldSchema> leaves = new List<TableFieldSchema>();
        private readonly DataTable schemaTable;
        private IEnumerator<TableRow> rows;
        private object[] current;
        private bool closed;

        internal BQDataReader(IQueryResponse response, bool treatDateTimeAsVarChar, CommandBehavior commandBehavior)
        {
            this.response = response;
            this.treatDateTimeAsVarChar = treatDateTimeAsVarChar;
            this.commandBehavior = commandBehavior;
            var fields = response.Schema == null || response.Schema.Fields == null ? new List<TableFieldSchema>() : response.Schema.Fields;
            addLeaves(fields);
            schemaTable = Schema.Misc.BuildSchema(fields, response.BQService == null ? new IdsHelper() : response.BQService.IdsHelpers, treatDateTimeAsVarChar);
        }

        /// <summary>The rows to read; a reader over a table reads them page by page.</summary>
        protected virtual IEnumerable<TableRow> GetRows()
        {
            return response.Rows;
        }

        private void addLeaves(IList<TableFieldSchema> fields)
        {
            foreach (var f in fields)
            {
                if (string.Equals(f.Type, "RECORD", StringComparison.OrdinalIgnoreCase) && f.Fields != null) addLeaves(f.Fields);
                else leaves.Add(f);
            }
        }

        private void addValues(IList<TableCell> cells, IList<TableFieldSchema> fields, List<object> values)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                object v = cells != null && i < cells.Count ? cells[i].V : null;
                var f = fields[i];
                if (string.Equals(f.Type, "RECORD", StringComparison.OrdinalIgnoreCase) && f.Fields != null)
                    addValues(v is TableRow ? ((TableRow)v).F : null, f.Fields, values);
                else
                    values.Add(convert(v, f));
            }
        }

        private object convert(object v, TableFieldSchema f)
        {
            if (v == null) return DBNull.Value;
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            switch ((f.Type ?? "STRING").ToUpperInvariant())
            {
                case "INTEGER": return long.Parse(s, CultureInfo.InvariantCulture);
                case "FLOAT": return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
                case "BOOLEAN": return bool.Parse(s);
                case "TIMESTAMP":
                    DateTime dt = InfraStructure.Misc.GoogleDT2DotNetDT(s, GoogleDT2DotNetDTMode.Seconds).Value;
                    return treatDateTimeAsVarChar ? (object)dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : dt;
                default: return s;
            }
        }

        public override bool Read()
        {
            if (closed) throw new InvalidOperationException("The reader is closed.");
            if (rows == null) rows = GetRows().GetEnumerator();
            if (!rows.MoveNext())
            {
                current = null;
                return false;
            }
            var values = new List<object>();
            addValues(rows.Current.F, response.Schema.Fields, values);
            current = values.ToArray();
            return true;
        }

        public override DataTable GetSchemaTable() { return schemaTable; }
        public override int FieldCount { get { return leaves.Count; } }
        public override string GetName(int ordinal) { return schemaTable.Rows[ordinal][SchemaTableColumn.ColumnName].ToString(); }
        public override string GetDataTypeName(int ordinal) { return leaves[ordinal].Type; }
        public override Type GetFieldType(int ordinal) { return (Type)schemaTable.Rows[ordinal][SchemaTableColumn.DataType]; }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < FieldCount; i++)
                if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase) || string.Equals(leaves[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException(name);
        }

        public override object GetValue(int ordinal)
        {
            if (current == null) throw new InvalidOperationException("No current row.");
            return current[ordinal];
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) == DBNull.Value; }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return new Guid(GetString(ordinal)); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }

        public override bool HasRows { get { return response.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int Depth { get { return 0; } }
        public override int RecordsAffected { get { return -1; } }
        public override bool NextResult() { return false; }
        public override void Close() { closed = true; }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this, (commandBehavior & CommandBehavior.CloseConnection) != 0); }
    }
}
