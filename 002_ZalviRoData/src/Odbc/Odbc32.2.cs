using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Odbc {
	/// <summary>
	/// Maps ODBC SQL type codes to .NET types and lists column names of ODBC catalog results.
	/// </summary>
	public class Odbc32 {
		/// <summary>
		/// The time and date codes all map to DateTime; types absent from this table fall back to
		/// the default given by the caller.
		/// </summary>
		static Dictionary<SQL_TYPE, Type> _mapSQL_TYPE2mapSqlType2SystemTypeSqlType = new Dictionary<SQL_TYPE, Type>
{
			{ SQL_TYPE.CHAR, typeof(string) },
			{ SQL_TYPE.VARCHAR, typeof(string) },
			{ SQL_TYPE.LONGVARCHAR, typeof(string) },
			{ SQL_TYPE.WCHAR, typeof(string) },
			{ SQL_TYPE.WVARCHAR, typeof(string) },
			{ SQL_TYPE.WLONGVARCHAR, typeof(string) },
			{ SQL_TYPE.DECIMAL, typeof(decimal) },
			{ SQL_TYPE.NUMERIC, typeof(decimal) },
			{ SQL_TYPE.SMALLINT, typeof(short) },
			{ SQL_TYPE.INTEGER, typeof(int) },
			{ SQL_TYPE.REAL, typeof(float) },
			{ SQL_TYPE.FLOAT, typeof(double) },
			{ SQL_TYPE.DOUBLE, typeof(double) },
			{ SQL_TYPE.BIT, typeof(bool) },
			{ SQL_TYPE.TINYINT, typeof(byte) },
			{ SQL_TYPE.BIGINT, typeof(long) },
			{ SQL_TYPE.BINARY, typeof(byte[]) },
			{ SQL_TYPE.VARBINARY, typeof(byte[]) },
			{ SQL_TYPE.LONGVARBINARY, typeof(byte[]) },
			{ SQL_TYPE.TYPE_DATE, typeof(DateTime) },
			{ SQL_TYPE.TYPE_TIME, typeof(DateTime) },
			{ SQL_TYPE.TIMESTAMP, typeof(DateTime) },
			{ SQL_TYPE.TYPE_TIMESTAMP, typeof(DateTime) },
			{ SQL_TYPE.GUID, typeof(Guid) },
			{ SQL_TYPE.SS_VARIANT, typeof(object) },
			{ SQL_TYPE.SS_UDT, typeof(byte[]) },
			{ SQL_TYPE.SS_XML, typeof(string) },
			{ SQL_TYPE.SS_UTCDATETIME, typeof(DateTime) },
			{ SQL_TYPE.SS_TIME_EX, typeof(DateTime) },
		};

		public static Type SQL_TYPEToSystemType(SQL_TYPE odbc32Type, Type def) {
			Type toRet;
			if(!_mapSQL_TYPE2mapSqlType2SystemTypeSqlType.TryGetValue(odbc32Type, out toRet)) {
				toRet = def;
			}
			return toRet;
		}
		/// <summary>
		/// An int code outside the enum is cast without a check and simply misses the table, giving
		/// the default.
		/// </summary>
		public static Type SQL_TYPEToSystemType(int odbc32Type, Type def) {
			return SQL_TYPEToSystemType((SQL_TYPE)odbc32Type, def);
		}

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
		public const string SQL_DATETIME_SUB= "SQL_DATETIME_SUB";
		public const string CHAR_OCTET_LENGTH = "CHAR_OCTET_LENGTH";
		public const string ORDINAL_POSITION = "ORDINAL_POSITION";
		public const string IS_NULLABLE = "IS_NULLABLE";
		public const string ORDINAL = "ORDINAL";

		/// <summary>
		/// Offsets added to a base C type code to form its signed or unsigned variant.
		/// </summary>
		public const int SIGNED_OFFSET = -20;
		public const int UNSIGNED_OFFSET = -22;

		/// <summary>
		/// C data type codes used when binding results; several share values with SQL_TYPE, which
		/// is why they are kept as separate enums.
		/// </summary>
		public enum SQL_C : short {
			CHAR = 1,
			WCHAR = (-8),
			SLONG = (-16),
			SSHORT = (-15),
			REAL = (7),
			DOUBLE = (8),
			BIT = (-7),
			UTINYINT = (-28),
			SBIGINT = (-25),
			UBIGINT = (-27),
			BINARY = (-2),
			TIMESTAMP = (11),
			TYPE_DATE = (91),
			TYPE_TIME = (92),
			TYPE_TIMESTAMP = (93),
			NUMERIC = (2),
			GUID = (-11),
			DEFAULT = 99,
			ARD_TYPE = -99,
		}

		/// <summary>
		/// The trailing notes give, for each type, what the column definition size and scale
		/// arguments mean.
		/// </summary>
		public enum SQL_TYPE : short {
			CHAR = 1, /* cbColDef = column length  ,	ibScale = not used	*/
			VARCHAR = 12, /* cbColDef = column length	,	ibScale = not used	*/
			LONGVARCHAR = (-1), /* cbColDef = column length	, ibScale = not used	*/
			WCHAR = (-8), /* cbColDef = column length, ibScale = not used	*/
			WVARCHAR = (-9), /* cbColDef = column length	, ibScale = not used	*/
			WLONGVARCHAR = (-10), /* cbColDef = column length	, ibScale = not used	*/
			DECIMAL = 3, /* cbColDef = precision		, ibScale = scale		*/
			NUMERIC = 2, /* cbColDef = precision		, ibScale = scale		*/
			SMALLINT = 5, /* cbColDef = 5		,	ibScale = 0		*/
			INTEGER = 4, /* cbColDef = 10	,	ibScale = 0		*/
			REAL = 7, /* cbColDef = 7		,	ibScale = not used		*/
			FLOAT = 6, /* cbColDef = 15	,	ibScale = not used	 */
			DOUBLE = 8, /* cbColDef = 15	,	ibScale = not used	 */
			BIT = (-7), /* cbColDef = 1		,	ibScale = not used	 */
			TINYINT = (-6), /* cbColDef = 3		,	ibScale = 0		 */
			BIGINT = (-5), /* cbColDef = 19	,	ibScale = 0	,		 */
			BINARY = (-2), /* cbColDef = column length, ibScale = not used	 */
			VARBINARY = (-3), /* cbColDef = column length, ibScale = not used	 */
			LONGVARBINARY = (-4), /* cbColDef = column length,ibScale = not used	 */

			TYPE_DATE = 91, /* cbColDef = 10		, ibScale = not used	*/
			TYPE_TIME = 92, /* cbColDef = (0 or 4)	, ibScale = not used	*/
			TIMESTAMP = 11, /* cbColDef = (0 or 4)	, ibScale = not used	*/
			TYPE_TIMESTAMP = 93, /* cbColDef = (0 or 7)	, ibScale = not used	*/

			GUID = (-11),
			SS_VARIANT = (-150), /* cbColDef = NULL			, ibScale = NULL */
			SS_UDT = (-151), /* cbColDef = NULL			, ibScale = NULL */
			SS_XML = (-152), /* cbColDef = NULL			, ibScale = NULL */
			SS_UTCDATETIME = (-153), /* cbColDef = utc_date_col_len, ibScale = NULL */
			SS_TIME_EX = (-154), /* cbColDef = time_col_len	, ibScale = NULL */
		}
	}
}
