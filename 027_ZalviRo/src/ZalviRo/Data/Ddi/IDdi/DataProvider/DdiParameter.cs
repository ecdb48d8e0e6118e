using System;
using System.Data;
using System.Data.Common;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Globalization;
using System.Data.SqlClient;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
	/// <summary>
	/// Represents a parameter to a <see cref="DdiCommand"/>, and
	/// optionally, its mapping to <see cref="DataSet"/> columns.
	/// </summary>
	public class DdiParameter : System.Data.Common.DbParameter, IDbDataParameter , IDataParameter
	{

        #region initialization, constructors
        private bool sourceColumnNullMapping;        // default value!
        #region Private fields
        // - - Non-Ddi Data Provider properties - -
        private SqlParameter sqlParameter = new SqlParameter();
        #endregion

        // - - DDI Data Provider properties - -
        private System.Data.DbType _dbType = DbType.Object;
        #region Private fields
        /// <summary>
        /// Recomputed on every m_dbType assignment, so it always follows DbType through the
        /// SqlParameter mapping.
        /// </summary>
        private DDIXLib.DDI_DataTypes ddiDataType = DDIXLib.DDI_DataTypes.TYP_VARCHAR;
        private bool m_fNullable;
        private string m_sParamName;
        private string m_sSourceColumn;
        private System.Data.ParameterDirection m_direction = ParameterDirection.Input;
        private object m_value;
        private System.Data.DataRowVersion m_sourceVersion = DataRowVersion.Current;
        #endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="DdiParameter"/> class.
		/// </summary>
		public DdiParameter()
		{
            m_dbType = DbType.Object;
            ddiDataType = DDIXLib.DDI_DataTypes.TYP_VARCHAR;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DdiParameter"/> class that
        /// uses the parameter name and the data type.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to map.</param>
        /// <param name="type">The <see cref="DbType"/> of the parameter.</param>
        public DdiParameter( string parameterName, DbType type ) 
		{
			m_sParamName = parameterName;
            m_dbType = type;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DdiParameter"/> class that
        /// uses the parameter name and a value of the new <see cref="DdiParameter"/>.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to map.</param>
        /// <param name="value">An <see cref="Object"/> that is the value of the <see cref="DdiParameter"/>.</param>
        public DdiParameter( string parameterName, object value )
        {
			m_dbType = DbType.Object;
            m_sParamName = parameterName;
            // Assigned through the Value setter, so DbType is inferred from the value.
            Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DdiParameter"/> class that
        /// uses the parameter name, the <see cref="DbType"/>, and the source column name.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to map.</param>
        /// <param name="dbType">One of the <see cref="DbType"/> values.</param>
        /// <param name="sourceColumn">The name of the source column.</param>
        public DdiParameter( string parameterName, DbType dbType, string sourceColumn ) 
		{
            m_sParamName = parameterName;
            m_dbType = dbType;
            m_sSourceColumn = sourceColumn;
        }
        #endregion

        #region DbParameter Properties
        /// <summary>
        /// Gets or sets the <see cref="DbType"/> of the parameter.
        /// </summary>
        /// <value>One of the <see cref="DbType"/> values. The default is DbType.Object.</value>
        public override DbType DbType{
            get { return m_dbType; }
            set { m_dbType = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is input-only,
        /// output-only, bidirectional, or a stored procedure return value parameter.
        /// </summary>
        /// <value>One of the <see cref="ParameterDirection"/> values. The default is Input.</value>
        public override ParameterDirection Direction { 
            get { return m_direction; }
            set { m_direction = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter accepts null values.
        /// </summary>
        /// <value>true, if the parameter accepts null values, or false.</value>
        public override bool IsNullable {
            get { return m_fNullable; }
            set { m_fNullable = value; }
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="DdiParameter"/>.
        /// </summary>
        /// <value>The name of the <see cref="DdiParameter"/>.</value>
        public override string ParameterName { 
            get { return m_sParamName; }
            set { m_sParamName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the source column that is mapped to the <see cref="DataSet"/>
        /// and used for loading or returning the <see cref="Value"/>.
        /// </summary>
        /// <value>The name of the source column that is mapped to the <see cref="DataSet"/>.</value>
        public override string SourceColumn { 
            get { return m_sSourceColumn; }
            set { m_sSourceColumn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the source column is nullable.
        /// This allows <see cref="DbCommandBuilder"/> to correctly generate Update statements
        /// for nullable columns.
        /// </summary>
        /// <value>true, if the source column is nullable, or false.</value>
        public override bool SourceColumnNullMapping { 
            get { return sourceColumnNullMapping; }
            set { sourceColumnNullMapping = value; }
        }
       
        /// <summary>
        /// Gets or sets the <see cref="DataRowVersion"/> to use when loading <see cref="Value"/>.
        /// </summary>
        /// <value>One of the <see cref="DataRowVersion"/> values. The default is Current.</value>
        public override DataRowVersion SourceVersion { 
            get { return m_sourceVersion; }
            set { m_sourceVersion = value; }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        /// <value>An <see cref="Object"/> that is the value of the parameter.</value>
        public override object Value { 
            get { return m_value; }
            set { 
                m_value = value;
                // Setting Value replaces any DbType set earlier. The only exceptions are null,
                // DBNull, and a DateTime on a DDI date/time type. For example, Value = 5 gives
                // Int32. To force a type, set DbType after Value.
                m_dbType = _inferType(value);
            }
        }
         #endregion

        /// <summary>
        /// Throws SystemException for Char, SByte and the unsigned integer types. Any other
        /// reference type maps to DbType.Object.
        /// </summary>
        private DbType _inferType(object value)
        {
            // if we can't infer the type;
            if (null == value)
            {
                return m_dbType; // leave it alone                    
            }
            Type underlyingType = value.GetType();
            // if type is object or is datetime while DDI data is of DateTime wrapped type (TYP_DATE,..)
            if (typeof(System.DBNull) == underlyingType || (typeof(System.DateTime) == underlyingType && Common.Helper.IsDdiDateTime(ddiDataType)))
            { 
                return m_dbType; // we will handle this later
                
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case System.TypeCode.Empty:
                    throw new SystemException("Invalid data type");
                case System.TypeCode.Object:
                    return System.Data.DbType.Object;
                case System.TypeCode.DBNull:
                    throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]");
                case System.TypeCode.Boolean:
                    return System.Data.DbType.Boolean;
                case System.TypeCode.Char:
                    throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]");
                case System.TypeCode.SByte:
                    throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]");
                case System.TypeCode.Byte:
                    return System.Data.DbType.Byte;
                case System.TypeCode.Int16:
                    return System.Data.DbType.Int16;
                case System.TypeCode.UInt16:
                    throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]");
                case System.TypeCode.Int32:
                    return System.Data.DbType.Int32;
                case System.TypeCode.UInt32:
                    throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]");
                case System.TypeCode.Int64:
                    return System.Data.DbType.Int64;
                case System.TypeCode.UInt64:
                    throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]");
                case System.TypeCode.Single:
                    return System.Data.DbType.Single;
                case System.TypeCode.Double:
                    return System.Data.DbType.Double;
                case System.TypeCode.Decimal:
                    return System.Data.DbType.Decimal;
                case System.TypeCode.DateTime:
                    return System.Data.DbType.DateTime;
                case System.TypeCode.String:
                    return System.Data.DbType.String;
                default:
                    throw new SystemException("Value is of unknown data type");

            }

        }

        /// <summary>
        /// Builds the SQL literal for Value. A null Value gives NULL. Every other path reads
        /// DdiConnection, which must be set.
        /// </summary>
        internal string GetSQLValue()
		{
            if(Value==null || Value is DBNull)
                return "NULL";
            using (SetResetCultureInfo cultureInfo = new SetResetCultureInfo())
			{
                // With DontUseInvariantCultureInfo set, the culture scope is ended before any
                // value is formatted.
                if (DontUseInvariantCultureInfo)
                    cultureInfo.Dispose();

                // Alpha types are quoted through FormatStringForSQL, using the connection's
                // RemoteDdiId.
                if (Common.Helper.IsDdiAlpha(ddiDataType))
					return Common.Helper.FormatStringForSQL(Value.ToString(),this.DdiConnection.RemoteDdiId);
				if(Common.Helper.IsDdiDateTime(ddiDataType))
				{

					DateTime dt;
					if(Value is DateTime)
						dt = (DateTime)Value;
					else
						dt = DateTime.Parse(Value.ToString());

					string format="";
					// Date and Time use the connection's native date or time format. Every other
					// DbType, including DateTime and Object, uses the combined date-time format.
					switch(m_dbType)
					{
						case System.Data.DbType.Date:
							format= this.DdiConnection.NativeDateFormatForDateTime;
							break;
						case System.Data.DbType.Time:
							format= this.DdiConnection.NativeTimeFormatForDateTime;
							break;
						default:
							format= this.DdiConnection.NativeDateTimeFormatForDateTime;
							break;

					}
					return dt.ToString(format);
				}
			
				// Numbers are written with ToString under the active culture. For example, 1.5
				// gives "1.5" under the invariant culture but "1,5" under de-DE.
				return Value.ToString();
			}
		}

        public override int Size { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public override void ResetDbType() { throw new NotImplementedException(); }

        internal DdiConnection DdiConnection { get; set; }
        public bool DontUseInvariantCultureInfo { get; set; }

        #region Non-Ddi Data Provider properties
        private SqlDbType sqlDbType { get { return this.sqlParameter.SqlDbType; } }
        /// <summary>
        /// Each assignment also sets the SqlParameter's DbType and maps the resulting SqlDbType to
        /// a DDI type, so SqlParameter's mapping decides ddiDataType.
        /// </summary>
        private DbType m_dbType { set { _dbType = value; this.sqlParameter.DbType = value; ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType); }  get { return _dbType; } }

        #endregion

    }
}
