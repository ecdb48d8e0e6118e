using ZalviRo.Core.Strings;
using ZalviRo.Data.Reader;
using ZalviRo.dordelix.Misc;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace ZalviRo.M3.MI.Client.Data {
	/// <summary>
	/// Exposes the rows of one transaction call as a data reader, with a schema built once from the
	/// given fields.
	/// </summary>
	public class M3DataReader:DbDataReaderBase {
		private IConnection _connection;
		private IField[] _fields;
		private bool _single;
		private bool _finished;
		private int _count;
		private SchemaTable _schemaTable;

		/// <summary>
		/// If true, it disables the replacement of invalid numbers by zeros in the
		/// reader output, and a FormatException is thrown instead.
		/// By default, these exceptions are replaced by zeros.
		/// </summary>
		public bool DontReplaceInvalidNumbersByZero { get; set; }

		/// <summary>
		/// Current number of rows read so far.
		/// </summary>
		public int RowsReadCount {
			get { return _count; }
		}

		/// <summary>
		/// In multi-row mode the first Read must not advance, since the connection already holds
		/// the first row when the reader is created.
		/// </summary>
		private bool _first=true;

		public M3DataReader(IConnection connection,IField[] fields,bool single=false) {
			_connection=connection;
			_fields=fields;
			_single=single;

			BuildSchemaTable();
		}

		protected override DataTable doGetSchemaTable() {
			return _schemaTable;
		}

		/// <summary>
		/// Empty or blank date and numeric values become DBNull; strings are returned as they come,
		/// apart from trimming to LENG.
		/// </summary>
		protected override object doGetData(int i) {
			string value=_connection.GetField(_fields[i].FLNM);
			object returnValue;
			switch(_fields[i].Type) {
				case FieldType.Date:
					if(string.IsNullOrWhiteSpace(value)) {
						returnValue=DBNull.Value;
					} else if(Field.DateSupportDisabled) {
						returnValue=value.ToString();
					} else {
						// Dates are read as yyyyMMdd, for example "20240315" gives year 2024,
						// month 3, day 15; a malformed value throws from int.Parse or DateTime.
						int year=int.Parse(value.SmartSubString(0,4));
						int month=int.Parse(value.SmartSubString(4,2));
						int day=int.Parse(value.SmartSubString(6,2));
						returnValue=new DateTime(year,month,day);
					}
					break;
				case FieldType.Numeric:
					if(string.IsNullOrWhiteSpace(value)) {
						returnValue=DBNull.Value;
					} else {
						try {
							// Invariant culture keeps "1.5" as one and a half whatever the thread
							// culture.
							returnValue=double.Parse(value,CultureInfo.InvariantCulture);
						} catch(FormatException formatException) {
							if(DontReplaceInvalidNumbersByZero) {
								string exceptionMessage=formatException.Message;
								// _count is the 1-based row number, since Read increments it
								// before returning the row.
								exceptionMessage="Error parsing field #"+(i+1)+" at row #"+_count+", name: ["+_fields[i].FLNM+"], value: ["+value.SmartSubString(0,128)+"]. "+exceptionMessage;
								throw new FormatException(exceptionMessage,formatException.InnerException);
							} else {
								returnValue=0.0;
							}
						}
					}
					break;
				default:
					// Limit the returning data must to the maximum length indicated.
					// This is necessary since the MI could return longer strings that those
					// indicated himself, and most database engines won't support them.
					if(value!=null&&_fields[i].Type==FieldType.Char&&_fields[i].LENG>0) {
						returnValue=value.ToString().SmartSubString(0,_fields[i].LENG);
					} else {
						returnValue=value;
					}
					break;
			}
			return returnValue;
		}

		/// <summary>
		/// Single mode yields exactly one row and never calls More; otherwise each Read after the
		/// first fetches the next row and stops once More reports none.
		/// </summary>
		public override bool Read() {
			if(_finished) return false;
			if(!_single) {
				if(!_first) {
					_connection.Access(null,null);
				} else {
					_first=false;
				}
				if(!_connection.More()) {
					_finished=true;
					return false;
				}
				_count++;
			} else {
				if(_first) {
					_first=false;
					return true;
				} else {
					_finished=true;
					return false;
				}
			}
			return true;
		}

		private void AddColumn(int index) {
			// As a general rule, every nvarchar field is enough to hold any M3 information.
			// On the other hand, numeric fields are converted to doubles to be able to represent
			// non-integer values.
			var m3Field=_fields[index];
			var columns=_schemaTable.SchemaTableColumns;
			SqlDbType sqlType;
			switch(m3Field.Type) {
				case FieldType.Char:
					sqlType=SqlDbType.NVarChar;
					break;
				case FieldType.Numeric:
					sqlType=SqlDbType.Float;
					break;
				case FieldType.Date:
					if(Field.DateSupportDisabled) {
						sqlType=SqlDbType.NVarChar;
					} else {
						sqlType=SqlDbType.DateTime;
					}
					break;
				default:
					sqlType=SqlDbType.NVarChar;
					break;
			}
			var systemSqlType=Converter.SqlDbTypeToSqlType(sqlType);
			var systemType=Converter.SqlTypeToSystemType(systemSqlType);
			int length;
			bool allowDBNull=true;
			// NumericPrecision is always 255 and NumericScale always 0, whatever the field.
			const int numericPrecision=255;// We will assume we don't have access to MI metadata to find out, so it will be treated as max. precision.
			int numericScale=0;// Number of decimal digits after the floating point.
			length=m3Field.LENG;
			var row=_schemaTable.NewRow();
			row[columns.ColumnName]=m3Field.FLNM;
			row[columns.ColumnOrdinal]=index;
			row[columns.ColumnSize]=length;
			row[columns.DotNetType]=systemType;
			row[columns.DataType]=systemType;
			row[columns.ProviderSpecificDataType]=systemSqlType;
			Type providerType;
			providerType=systemType;
			row[columns.NonVersionedProviderType]=providerType;
			row[columns.ProviderType]=providerType;
			row[columns.DataTypeName]=systemType.ToString();
			row[columns.NumericPrecision]=numericPrecision;
			row[columns.NumericScale]=numericScale;
			row[columns.AllowDBNull]=allowDBNull;
			row[columns.IsLong]=false;
			row[columns.IsUnique]=false;
			row[columns.IsRowVersion]=false;
			row[columns.IsReadOnly]=false;
			row[columns.IsColumnSet]=false;
			row[columns.BaseColumnName]=m3Field.FLNM;
			_schemaTable.Rows.Add(row);
			// AcceptChanges leaves the schema row Unchanged rather than Added.
			row.AcceptChanges();
		}

		private void BuildSchemaTable() {
			_schemaTable=new SchemaTable { Locale=CultureInfo.InvariantCulture };
			for(int i=0;i<_fields.Length;i++) {
				AddColumn(i);
			}
		}
	}
}
