using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.InteropServices;
using DDIXLib;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    /// <summary>
    /// Reader over a DDI connection that has run a query (FirstData), a table list (FirstTable) or
    /// a column list (FirstColumn): the driver already stands on the first row, so the first Read
    /// only tells whether there was one (hasRows) and each later Read calls NextData. Columns are
    /// described by the driver (Describe); values come as strings (GetData, numbered from 1) and are
    /// converted to the column's .NET type, the DDI null string giving DBNull.
    /// </summary>
    public class DdiDataReader : ZalviRo.Data.Reader.DbDataReaderBase
    {
        protected DDIXLib.IDdi I;
        private readonly DdiConnection connection;
        private readonly CommandBehavior commandBehavior;
        private readonly bool treatDateTimeAsVarChar;
        private bool hasRows;
        private bool firstRead = true;
        private bool onRow;

        internal DdiDataReader(D7DCCXLib.IDdi I)
            : this(I, null, CommandBehavior.Default, false, true)
        {
        }

        internal DdiDataReader(D7DCCXLib.IDdi I, DdiConnection connection)
            : this(I, connection, CommandBehavior.Default, false, true)
        {
        }

        internal DdiDataReader(D7DCCXLib.IDdi I, bool treatDateTimeAsVarChar, CommandBehavior commandBehavior, bool hasRows = true)
            : this(I, null, commandBehavior, treatDateTimeAsVarChar, hasRows)
        {
        }

        internal DdiDataReader(D7DCCXLib.IDdi I, DdiConnection connection, CommandBehavior commandBehavior, bool treatDateTimeAsVarChar, bool hasRows = true)
            : this((DDIXLib.IDdi)I, connection, commandBehavior, treatDateTimeAsVarChar, hasRows)
        {
        }

        protected DdiDataReader(DDIXLib.IDdi I, DdiConnection connection, CommandBehavior commandBehavior, bool treatDateTimeAsVarChar, bool hasRows)
        {
            this.I = I;
            this.connection = connection;
            this.commandBehavior = commandBehavior;
            this.treatDateTimeAsVarChar = treatDateTimeAsVarChar;
            this.hasRows = hasRows;
        }

        public override bool HasRows => hasRows && !IsClosed;

        public override bool Read()
        {
            if (IsClosed)
                return false;
            if (firstRead)
            {
                firstRead = false;
                onRow = hasRows;
            }
            else if (onRow)
                onRow = I.NextData();
            return onRow;
        }

        protected override DataTable doGetSchemaTable()
        {
            DataTable schema = new DataTable("SchemaTable");
            schema.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
            schema.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
            schema.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
            schema.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
            schema.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
            schema.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
            schema.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
            schema.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
            short count = I.GetFieldCount();
            for (short n = 1; n <= count; n++)
            {
                int type, len, nullable;
                short dec;
                string name = I.Describe(n, out type, out len, out dec, out nullable);
                // the provider type as ADO.NET drivers give it (an SqlDbType), which DdiXImplHelper's describe reads
                var providerType = Ddi.Common.Helper.DDIDataType2SqlDbType((DDI_DataTypes)(type & ~(int)DDI_DataTypes.avtype_UnicodeExA));
                schema.Rows.Add(name, n - 1, DotNetType((DDI_DataTypes)type), len, (short)len, dec, nullable != 0, (int)providerType);
            }
            return schema;
        }

        /// <summary>
        /// .NET type of a DDI type (dates as strings when treatDateTimeAsVarChar).
        /// </summary>
        protected virtual Type DotNetType(DDI_DataTypes type)
        {
            switch ((DDI_DataTypes)((int)type & ~(int)DDI_DataTypes.avtype_UnicodeExA))
            {
                case DDI_DataTypes.TYP_SMALLINT:
                    return typeof(short);
                case DDI_DataTypes.TYP_INTEGER:
                    return typeof(int);
                case DDI_DataTypes.TYP_FLOAT:
                    return typeof(double);
                case DDI_DataTypes.TYP_PACK:
                case DDI_DataTypes.TYP_NUMERIC:
                    return typeof(decimal);
                case DDI_DataTypes.TYP_DATE:
                case DDI_DataTypes.TYP_TIME:
                case DDI_DataTypes.TYP_TIMESTAMP:
                    return treatDateTimeAsVarChar ? typeof(string) : typeof(DateTime);
                default:
                    return typeof(string);
            }
        }

        protected override object doGetData(int i)
        {
            return internalGetData(i);
        }

        protected virtual object internalGetData(int i)
        {
            string s = I.GetData((short)(i + 1));
            if (s == null || Ddi.Common.Helper.IsDdiNullString(s))
                return null;
            Type type = GetFieldType(i);
            if (type == typeof(string))
                return s;
            if (type == typeof(DateTime))
                return Ddi.Common.Helper.DdiStandardFormatToDateTime(s, false);
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        public override void Close()
        {
            if (IsClosed)
                return;
            base.Close();
            if (I != null && Marshal.IsComObject(I))
                Marshal.FinalReleaseComObject(I);
            I = null;
            if (connection != null && commandBehavior.HasFlag(CommandBehavior.CloseConnection))
                connection.Close();
        }
    }

    /// <summary>
    /// Reader over a DDI driver (any DDIXLib.IDdi) that has run FirstData with a row found; the
    /// driver stays open when the reader closes.
    /// </summary>
    public class DdiDataReader2 : DdiDataReader
    {
        public DdiDataReader2(DDIXLib.IDdi I)
            : base(I, null, CommandBehavior.Default, false, true)
        {
        }

        public override void Close()
        {
            I = null;
            base.Close();
        }
    }
}
