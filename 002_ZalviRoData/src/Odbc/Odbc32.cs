/*
 * Holds ODBC metadata constants and converts ODBC SQL type codes to .NET types. The string
 * constants name catalog result columns, and the two enums carry the numeric C and SQL type codes.
 * A static dictionary, built once, maps each listed SQL_TYPE to the CLR type used to hold its
 * values. Both conversion overloads read that dictionary and give a caller-supplied default for
 * unmapped codes.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Odbc
{
    public class Odbc32
    {
        /// <summary>
        /// TABLE_CAT through IS_NULLABLE match the column names of the ODBC SQLColumns catalog
        /// result set, so rows of such a result can be read by name.
        /// </summary>
        public const string TABLE_CAT = "TABLE_CAT";
        public const string TABLE_SCHEM = "TABLE_SCHEM";
        public const string TABLE_NAME = "TABLE_NAME";
        public const string COLUMN_NAME = "COLUMN_NAME";
        public const string DATA_TYPE = "DATA_TYPE";
        public const string TYPE_NAME = "TYPE_NAME";
        public const string COLUMN_SIZE = "COLUMN_SIZE";
        public const string BUFFER_LENGTH = "BUFFER_LENGTH";
        public const string DECIMAL_DIGITS = "DECIMAL_DIGITS";
        public const string NUM_PREC_RADIX = "NUM_PREC_RADIX";
        public const string NULLABLE = "NULLABLE";
        public const string REMARKS = "REMARKS";
        public const string COLUMN_DEF = "COLUMN_DEF";
        public const string SQL_DATA_TYPE = "SQL_DATA_TYPE";
        public const string SQL_DATETIME_SUB = "SQL_DATETIME_SUB";
        public const string CHAR_OCTET_LENGTH = "CHAR_OCTET_LENGTH";
        public const string ORDINAL_POSITION = "ORDINAL_POSITION";
        public const string IS_NULLABLE = "IS_NULLABLE";
        public const string ORDINAL = "ORDINAL";

        /// <summary>
        /// The signed and unsigned integer codes are a SQL_TYPE code plus an offset: SSHORT is
        /// SMALLINT 5 plus SIGNED_OFFSET -20, giving -15, and UTINYINT is TINYINT -6 plus
        /// UNSIGNED_OFFSET -22, giving -28.
        /// </summary>
        public enum SQL_C : short
        {
            CHAR = 1,
            WCHAR = -8,
            SLONG = -16,
            SSHORT = -15,
            REAL = 7,
            DOUBLE = 8,
            BIT = -7,
            UTINYINT = -28,
            SBIGINT = -25,
            UBIGINT = -27,
            BINARY = -2,
            TIMESTAMP = 11,
            TYPE_DATE = 91,
            TYPE_TIME = 92,
            TYPE_TIMESTAMP = 93,
            NUMERIC = 2,
            GUID = -11,
            DEFAULT = 99,
            ARD_TYPE = -99,
        }

        public enum SQL_TYPE : short
        {
            CHAR = 1,
            VARCHAR = 12,
            LONGVARCHAR = -1,
            WCHAR = -8,
            WVARCHAR = -9,
            WLONGVARCHAR = -10,
            DECIMAL = 3,
            NUMERIC = 2,
            SMALLINT = 5,
            INTEGER = 4,
            REAL = 7,
            FLOAT = 6,
            DOUBLE = 8,
            BIT = -7,
            TINYINT = -6,
            BIGINT = -5,
            BINARY = -2,
            VARBINARY = -3,
            LONGVARBINARY = -4,
            TYPE_DATE = 91,
            TYPE_TIME = 92,
            TIMESTAMP = 11,
            TYPE_TIMESTAMP = 93,
            GUID = -11,
            SS_VARIANT = -150,
            SS_UDT = -151,
            SS_XML = -152,
            SS_UTCDATETIME = -153,
            SS_TIME_EX = -154
        }

        /// <summary>
        /// These are the offsets behind the signed and unsigned SQL_C codes; for example SBIGINT
        /// -25 is BIGINT -5 plus -20.
        /// </summary>
        public const int SIGNED_OFFSET = -20;
        public const int UNSIGNED_OFFSET = -22;

        /// <summary>
        /// Several codes share a CLR type. All six character types map to String, and DECIMAL and
        /// NUMERIC both map to Decimal. TYPE_TIME maps to DateTime rather than TimeSpan, so callers
        /// get a time of day as a DateTime.
        /// </summary>
        private static Dictionary<SQL_TYPE, System.Type> _mapSQL_TYPE2mapSqlType2SystemTypeSqlType = new Dictionary<SQL_TYPE, System.Type>()
        {
            {SQL_TYPE.CHAR, typeof(System.String)},
            {SQL_TYPE.VARCHAR, typeof(System.String)},
            {SQL_TYPE.LONGVARCHAR, typeof(System.String)},
            {SQL_TYPE.WCHAR, typeof(System.String)},
            {SQL_TYPE.WVARCHAR, typeof(System.String)},
            {SQL_TYPE.WLONGVARCHAR, typeof(System.String)},
            {SQL_TYPE.DECIMAL, typeof(System.Decimal)},
            {SQL_TYPE.NUMERIC, typeof(System.Decimal)},
            {SQL_TYPE.SMALLINT, typeof(System.Int16)},
            {SQL_TYPE.INTEGER, typeof(System.Int32)},
            {SQL_TYPE.REAL, typeof(System.Single)},
            {SQL_TYPE.FLOAT, typeof(System.Double)},
            {SQL_TYPE.DOUBLE, typeof(System.Double)},
            {SQL_TYPE.BIT, typeof(System.Boolean)},
            {SQL_TYPE.TINYINT, typeof(System.Byte)},
            {SQL_TYPE.BIGINT, typeof(System.Int64)},
            {SQL_TYPE.BINARY, typeof(System.Byte[])},
            {SQL_TYPE.VARBINARY, typeof(System.Byte[])},
            {SQL_TYPE.LONGVARBINARY, typeof(System.Byte[])},
            {SQL_TYPE.TYPE_DATE, typeof(DateTime)},
            {SQL_TYPE.TYPE_TIME, typeof(DateTime)},
            {SQL_TYPE.TIMESTAMP, typeof(DateTime)},
            {SQL_TYPE.TYPE_TIMESTAMP, typeof(DateTime)},
            {SQL_TYPE.GUID, typeof(Guid)},
            {SQL_TYPE.SS_VARIANT, typeof(object)},
            {SQL_TYPE.SS_UDT, typeof(System.Byte[])},
            {SQL_TYPE.SS_XML, typeof(System.String)},
            {SQL_TYPE.SS_UTCDATETIME, typeof(System.DateTime)},
            {SQL_TYPE.SS_TIME_EX, typeof(System.DateTime)}
        };


        /// <summary>
        /// TryGetValue keeps a missing key from throwing. For example, SS_VARIANT gives object,
        /// while a code with no entry, such as (SQL_TYPE)0, returns def unchanged, even when def is
        /// null.
        /// </summary>
        public static Type SQL_TYPEToSystemType(SQL_TYPE odbc32Type, Type def)
        {
            System.Type ret;

            if (!_mapSQL_TYPE2mapSqlType2SystemTypeSqlType.TryGetValue(odbc32Type, out ret))
            {
                ret = def;
            }
            
            return ret;


        }

        public static Type SQL_TYPEToSystemType(int odbc32Type, Type def)
        {
            // The int is narrowed to short before the enum cast because SQL_TYPE is based on
            // short; for example 12 becomes VARCHAR and so String.
            return SQL_TYPEToSystemType((SQL_TYPE)(short)odbc32Type, def);
        }

        
    }
}
