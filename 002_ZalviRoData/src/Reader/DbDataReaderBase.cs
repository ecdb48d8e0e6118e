using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace ZalviRo.Data.Reader
{
    /// <summary>
    /// Base of the forward-only readers of the product: a subclass gives the schema table
    /// (doGetSchemaTable), the value of a column of the current row (doGetData) and Read; names,
    /// ordinals, types and the typed getters are answered here from the schema table.
    /// </summary>
    public abstract class DbDataReaderBase : DbDataReader
    {
        private DataTable _schemaTable;
        private bool _closed;

        protected abstract DataTable doGetSchemaTable();

        protected abstract object doGetData(int i);

        /// <summary>
        /// The schema table is asked of the subclass once, then kept.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            if (_schemaTable == null)
            {
                _schemaTable = doGetSchemaTable();
            }
            return _schemaTable;
        }

        private DataRow schemaRow(int i)
        {
            return GetSchemaTable().Rows[i];
        }

        public override int FieldCount
        {
            get { return GetSchemaTable().Rows.Count; }
        }

        public override string GetName(int i)
        {
            return (string)schemaRow(i)[SchemaTableColumn.ColumnName];
        }

        /// <summary>
        /// An exact match wins over a match ignoring case; an unknown name throws
        /// IndexOutOfRangeException, as the framework readers do.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            int count = FieldCount;
            for (int i = 0; i < count; i++)
            {
                if (GetName(i) == name)
                    return i;
            }
            for (int i = 0; i < count; i++)
            {
                if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        public override Type GetFieldType(int i)
        {
            return (Type)schemaRow(i)[SchemaTableColumn.DataType];
        }

        public override string GetDataTypeName(int i)
        {
            return GetFieldType(i).Name;
        }

        /// <summary>
        /// A null given by the subclass is returned as DBNull.Value.
        /// </summary>
        public override object GetValue(int i)
        {
            return doGetData(i) ?? DBNull.Value;
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int i)
        {
            return GetValue(i) is DBNull;
        }

        public override object this[int i] => GetValue(i);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i), CultureInfo.InvariantCulture);
        public override byte GetByte(int i) => Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture);
        public override char GetChar(int i) => Convert.ToChar(GetValue(i), CultureInfo.InvariantCulture);
        public override DateTime GetDateTime(int i) => Convert.ToDateTime(GetValue(i), CultureInfo.InvariantCulture);
        public override decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture);
        public override double GetDouble(int i) => Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture);
        public override float GetFloat(int i) => Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture);
        public override short GetInt16(int i) => Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture);
        public override int GetInt32(int i) => Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture);
        public override long GetInt64(int i) => Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture);
        public override string GetString(int i) => Convert.ToString(GetValue(i), CultureInfo.InvariantCulture);
        public override Guid GetGuid(int i) => GetValue(i) is Guid g ? g : new Guid(GetString(i));

        public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return copy((byte[])GetValue(i), fieldOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return copy(GetString(i).ToCharArray(), fieldOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// With no buffer, gives the whole length of the value.
        /// </summary>
        private static long copy<T>(T[] source, long fieldOffset, T[] buffer, int bufferOffset, int length)
        {
            if (buffer == null)
                return source.Length;
            long count = Math.Max(0, Math.Min(length, source.Length - fieldOffset));
            Array.Copy(source, fieldOffset, buffer, bufferOffset, count);
            return count;
        }

        /// <summary>
        /// One result set only.
        /// </summary>
        public override bool NextResult()
        {
            return false;
        }

        public override int Depth => 0;

        /// <summary>
        /// Rows are only known by reading them, so this stays true until the reader is closed.
        /// </summary>
        public override bool HasRows => !_closed;

        public override bool IsClosed => _closed;

        public override int RecordsAffected => -1;

        public override void Close()
        {
            _closed = true;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }
    }
}
