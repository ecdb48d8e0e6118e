using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.ggotools.Globalization;
using DDIXLib;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
  public class DdiParameter : DbParameter, IDbDataParameter
  {
    private bool sourceColumnNullMapping;
    //
    private SqlParameter sqlParameter;


    public bool DontUseInvariantCultureInfo { get; set; }

    internal DdiConnection DdiConnection { get; set; }

    //---
    private DDI_DataTypes ddiDataType;
    /// <summary>
    /// Derived from sqlParameter, so m_dbType must be set before ddiDataType can be mapped from it.
    /// </summary>
    private SqlDbType sqlDbType { get { return sqlParameter.SqlDbType; } }
    private DbType m_dbType
    {
      set
      {
        _dbType = value;
        sqlParameter.DbType = value; // useless, just for information
        // mapping sqlDbType to _ddiDataType
        ddiDataType = Helper.SqlDbType2DDIDataType(sqlDbType);
      }
      get { return _dbType; }
    }

    //---
    internal string GetSQLValue()
    {
      // A null reference or a DBNull value gives "NULL".
      if (Value == null || Value is DBNull) return "NULL";

      using (SetResetCultureInfo cultureInfo = new SetResetCultureInfo())
      {
        if (DontUseInvariantCultureInfo)
        {
          // Disposing early restores the previous culture, so the value is formatted with the
          // current culture.
          cultureInfo.Dispose();
        }
        if (Helper.IsDdiAlpha(ddiDataType))
        {
          // Needs DdiConnection to be set; a parameter not attached to a connection throws here.
          return Helper.FormatStringForSQL(Value.ToString(), this.DdiConnection.RemoteDdiId);

        }
        else
        if (Helper.IsDdiDateTime(ddiDataType))
        {
          // DateTime
          DateTime dateTimeValue;
          if (Value is DateTime)
          {
            dateTimeValue = (DateTime)Value;
          }
          else
          {
            // A non-DateTime value is parsed with the active culture, invariant unless
            // DontUseInvariantCultureInfo is set.
            dateTimeValue = DateTime.Parse(Value.ToString());
          }
          string format;
          // A date-only DbType uses the native date format and a time-only DbType the time format;
          // anything else uses the date-time format.
          switch (m_dbType)
          {
            case DbType.Date:
              format = DdiConnection.NativeDateFormatForDateTime;
              break;
            case DbType.Time:
              format = this.DdiConnection.NativeTimeFormatForDateTime;
              break;
            case DbType.DateTime:
            case DbType.DateTime2:
            default:
              format = this.DdiConnection.NativeDateTimeFormatForDateTime;
              break;
          }
          return dateTimeValue.ToString(format);
        }
        else // nonstring, non Date/Time
        {
          return Value.ToString();
        }
      }
    }

    //---
    private DbType _dbType = DbType.Object;

    private string m_sParamName;

    private string m_sSourceColumn;

    private ParameterDirection m_direction = ParameterDirection.Input;

    private DataRowVersion m_sourceVersion = DataRowVersion.Current;

    private object m_value;

    private bool m_fNullable;

    public DdiParameter()
      : base()
    {
      sqlParameter = new SqlParameter();
      m_dbType = DbType.Object;
      // Set after m_dbType, which mapped Object already; this keeps varchar as the default and
      // overrides that mapping.
      ddiDataType = DDI_DataTypes.TYP_VARCHAR;  // set "hard" default to minimize impact
    }

    public DdiParameter(string parameterName, DbType type)
      : this()
    {
      m_sParamName = parameterName;
      // Assigned after this() so the new DbType replaces Object and ddiDataType is mapped again.
      m_dbType = type;
    }

    public DdiParameter(string parameterName, object value)
      : this()
    {
      m_dbType = DbType.Object;
      m_sParamName = parameterName;
      // The Value setter infers a DbType from the value, replacing the Object set above.
      this.Value = value;
    }

    public DdiParameter(string parameterName, DbType dbType, string sourceColumn)
      : this()
    {
      m_sParamName = parameterName;
      m_dbType = dbType;
      m_sSourceColumn = sourceColumn;
    }

    //---
    public override DbType DbType
    {
      get { return m_dbType; }
      set { m_dbType = value; }
    }

    public override ParameterDirection Direction
    {
      get { return m_direction; }
      set { m_direction = value; }
    }

    public override bool IsNullable
    {
      get { return m_fNullable; }
      set { m_fNullable = value; }
    }

    public override string ParameterName
    {
      get { return m_sParamName; }
      set { m_sParamName = value; }
    }

    public override string SourceColumn
    {
      get { return m_sSourceColumn; }
      set { m_sSourceColumn = value; }
    }

    public override DataRowVersion SourceVersion
    {
      get { return m_sourceVersion; }
      set { m_sourceVersion = value; }
    }

    public override object Value
    {
      get { return m_value; }

      set
      {
        m_value = value;
        // Need to bash the Type information whenever the
        // value is set in order to tell the SQLnnn wire protocol
        // what type of quotes to put around the data:
        DbType tempType = _inferType(value);
        // Assigning through m_dbType remaps ddiDataType, so setting a value can change how
        // GetSQLValue quotes it.
        m_dbType = tempType;
      }
    }

    //---
    private DbType _inferType(object value)
    {
      // Returns DbType corresponding to inferred runtime type of value.
      // Fastest possible approach is to use TypeCode.
      // Other options are to compare System.Type.FullName via a static switch statement
      // or use an if/then chain checking for instance assignability. The latter
      // is elegant for the case of matching subtypes dynamically (e.g derived enums, or classes
      // based on the types checked) but do not apply here. The former is probably not faster
      // than TypeCode, so use TypeCode.
      if (value == null)
        return m_dbType;
      
      Type t = value.GetType();
      // null and DBNull keep the previous DbType, so a typed parameter keeps its type when set to
      // null.
      if (t == typeof(System.DBNull))
        return m_dbType;
      // Keeps a date-only or time-only DbType when a DateTime is assigned, so the date or time
      // format is not lost.
      if (t == typeof(System.DateTime) && Helper.IsDdiDateTime(ddiDataType))  // DbType can come in as Timestamp which is a DateTime type
        return m_dbType;
      
      switch (System.Type.GetTypeCode(value.GetType()))
      {
        case (System.TypeCode.Empty):
          throw new System.SystemException("Invalid data type"); // This should never happen
        case (System.TypeCode.Object):
          return System.Data.DbType.Object;
        case (System.TypeCode.DBNull):
        case (System.TypeCode.Char):
        case (System.TypeCode.SByte):
        case (System.TypeCode.UInt16):
        case (System.TypeCode.UInt32):
        case (System.TypeCode.UInt64):
          // Unsigned integers, SByte and Char are rejected rather than widened.
          throw new System.SystemException("Unsupported data type [" + value.GetType().ToString() + "]"); // These are not (yet) supported data types
        case (System.TypeCode.Boolean):
          return System.Data.DbType.Boolean;
        case (System.TypeCode.Byte):
          return System.Data.DbType.Byte;
        case (System.TypeCode.Int16):
          return System.Data.DbType.Int16;
        case (System.TypeCode.Int32):
          return System.Data.DbType.Int32;
        case (System.TypeCode.Int64):
          return System.Data.DbType.Int64;
        case (System.TypeCode.Single):
          return System.Data.DbType.Single;
        case (System.TypeCode.Double):
          return System.Data.DbType.Double;
        case (System.TypeCode.Decimal):
          return System.Data.DbType.Decimal;
        case (System.TypeCode.DateTime):
          return System.Data.DbType.DateTime;
        case (System.TypeCode.String):
          return System.Data.DbType.String;
        default:
          throw new System.SystemException("Value is of unknown data type");
      }
    }

    //---
    public byte Precision
    {
      get { throw new NotImplementedException(); }
      set { throw new NotImplementedException(); }
    }

    public override int Size
    {
      get { throw new NotImplementedException(); }
      set { throw new NotImplementedException(); }
    }

    public override void ResetDbType()
    {
      throw new NotImplementedException();
    }

    public override bool SourceColumnNullMapping
    {
      get { return sourceColumnNullMapping; }
      set { sourceColumnNullMapping = value; }
    }
  }
}
