using DDIXLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows.Forms;

using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Strings;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Unsafe;
using ZalviRo.Core;

using Pair = System.Collections.Generic.KeyValuePair<string, string>;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ZalviRo.Core.Win32;

namespace ZalviRo.Data.Ddi.IDdi
{
    /// <summary>
    /// Base class. You must implement all abstract methods and override most virtual ones. The DdiXImpl project uses this base class to provide default implemenation for
    ///     - the IDdi interface : AbortIntegration, Connect, Describe, Disconnect, ExecDirect, FirstColumn, FirstTable, GetData, GetFieldCount, GetInfo, NextData, SetInfo, SetQuietMode
    ///     - the IDdiCustomW interface : GetDataW
    ///     - the IDdiEx interface : all the above methods (except GetData and GetInfo that have nearly the same signature) and
    ///         AbortIntegration, CallBatchJobsDlgProc, CallBatchRunProc, CallRetrieveQueryDlgProc, Connect, Describe, Disconnect, ExecDirect, FirstColumn, FirstData,
    ///         FirstTable, GetData, GetFieldCount, GetInfo, NativeSQL2VisionSQL, NextData, RunCommand, SetInfo, SetQuietMode
    /// 
    /// Two overloads of methods are called :
    /// - Describe and describeEx. Except from the out parameters list, both have exactly the same signature. describe is called by nearly the IDdi interface methods. 
    ///   describeEx is called only by the two methods firstColumn and firstTable. By default, describeEx calls describe, and adds a new key "Name" with the column name
    ///   to the returned Dictionary of objects. In this case, you don't have to override describeEx and you can rely on describe only. However, if you implement describeEx,
    ///   it will be called by firstColumn and firstTable, else describe will be called.
    ///   
    /// </summary>
    public abstract partial class DdiXImplHelper:
        DDIXLib.IDdi,
        DDIXLib.IDdiCustom,
        DDIXLib.IDdiCustomW,
        DDIXLib.DdiEx,
        DDIXLib.IDdiEx,
        IDdiConfigurationDefinitionLib.IDdiConfiguration,
        IDisposable
    {
        #region Constants

        
        /// <summary>
        /// to be used as a key in the dictionnary returned by describeEx
        /// </summary>
        public const string ColumnNamePropName = "Name";
        /// <summary>
        /// commentdescfield
        /// to be used as a key in the dictionnary returned by describeEx
        /// </summary>
        public const string ColumnCommentPropName = "Comments";

        /// <summary>
        /// Stands between the fields of the connection information a driver gives for cancelling its query
        /// from another instance (GetInfo MI_GETINFO_INFOS_FOR_IDdiProviderForCancelQuery): configuration,
        /// user, password... The fields may hold Common.Helper.NullString, so it is the next control character.
        /// </summary>
        public const char ConnectInfoSeperator = '\x2';

        #endregion Constants

        #region internal state

        /// <summary>
        /// is the Ddi provider being used by a managed application ?
        /// Then we should enclose all implementation method calls inside a try catch (to be able to show to the user the stack trace without stopping the execution).
        /// But when coming from a non managed app, we must rethrow the exception in order the catch block of the calling code is able to do its job correctly.
        /// </summary>
        private bool? _calledByNonDotNetExeOrDll = null;

        /// <summary>
        /// In the case of decription of columns of a given table (or in the case of description of tables matching a mask), we have to describe these columns (wheteher these tables) in the method DDiX.FirstColumn/describeEx, and this description has to be stored in a DataTable, that we will use as a DataReader in the methods DDiX.FirstData and DDiX.NextData.
        /// </summary>
        private DataTable currentColumnsOrTablesDT;
        /// <summary>
        /// currently selected index in the DataReader on the table built by DDiX.FirstColumn/describeEx
        /// </summary>
        private int indexCurrentColumnsOrTables;

        /// <summary>
        /// Calculated by DdiX in DDIXLib.IDdi#FirstData method, modified by DdiX in DDIXLib.IDdi#Describe a DataTable whose columns are for example BaseTableName, NumericScale, ColumnName, DataType, ProviderType.
        /// used by DdiX in FirstData, Describe and NextData.
        /// </summary>
        private DataTable currentSelectSchema;

        /// <summary>
        /// Concerns the fields in the select that are of type date, time or timestamp, the ddi type and the lenth of the formatted data
        /// </summary>
        private Dictionary<short, DDI_DataTypes> mapDateTimeFieldsToFormat;

        /// <summary>
        /// Resolved by name because the runtime Type class is not public. describe compares against
        /// it to tell a real Type stored in the DataType schema column from a value that still has
        /// to be converted.
        /// </summary>
        private readonly static Type runtimeTypeType = Type.GetType("System.RuntimeType");

        #endregion internal state

        #region Properties, accessible to parent class, associated getters and setters

        /// <summary>
        /// Sometimes, Describe sets the DataType to null, but at the same time, ProviderType contains a reasonable value. By default, we'd prefer to
        /// use the ProviderType, but, before DDIStudio 4.2, DataType was used instead. We let the developper choose with this boolean.
        /// </summary>
        public bool DisableDataTypeAsAlternativeIfProviderTypeIsNull { get; set; }

        /// <summary>
        /// is the Ddi provider answering a column or a table description ? This value is used by the class to know if
        /// we have to go throught the DataTableDataReader or not.
        /// </summary>
        public bool DoingTablesOrColumns => currentColumnsOrTablesDT != null;

        #endregion Properties

        #region abstract methods, to be implemented

        /// <summary>
        /// This method aborts all current integrations
        /// </summary>
        protected abstract void abortIntegration();

        /// <summary>
        /// Disconnect
        /// </summary>
        protected abstract void disconnect();

        /// <summary>
        /// Executes the given statement, supposed to be other than data retrieval : queries or call of stored procedures, UDF excluded
        /// </summary>
        protected abstract int execDirect(string SQL);

        /// <summary>
        /// Executes the given statement, data retrieval, queries or call of stored procedures, UDF excluded
        /// </summary>
        protected abstract bool firstData(string SQL);

        /// <summary>
        /// get the data at the given index in the current record
        /// </summary>
        protected abstract string getData(short Index);

        /// <summary>
        /// moves the DataReader to the next record
        /// </summary>
        protected abstract bool nextData();

        /// <summary>
        /// sets the DDX into verbose / quiet mode
        /// </summary>
        protected abstract void setQuietMode(bool bQuietMode);

        /// <summary>
        /// Builds a DataTable that can be used as a SchemaTable by a SqlDataReader or an OdbcDataReader : the column Schema is always returned
        /// </summary>
        protected abstract DataTable buildCurrentSelectSchema();

        /// <summary>
        /// splits the path into a sequence of tables names, taking into account the fact that these names can be quoted inside any provider defined quoting character or escaped using brackets
        /// </summary>
        protected abstract string[] splitPath(string path);

        /// <summary>
        /// gives the query needed to select tables that are described by the path.
        /// 
        /// When a select statement have to select all the columns with a '*' , the path must has a suffix of the following form "owner.tablename.". For example "ddi.cities.".
        /// When the user wants the list of all tables in a connection, the path is the empty string.
        /// 
        /// The result set of the select statement that you return by this method must provide the table name in the first column (in case o SQLServer, columns must be defined with the name TABLE_NAME)
        /// and the table comment in the second (TABLENAME_COMMENT for instance in the case of SQLServer)
        /// </summary>
        /// <param name="path"></param>
        /// <returns>eg for SQLServer :
        /// https://docs.microsoft.com/fr-fr/sql/relational-databases/system-information-schema-views/tables-transact-sql?view=sql-server-ver15
        /// </returns>
        protected abstract string getTablesQuery(string path);

        /// <summary>
        /// gives infos about current database connection
        /// </summary>
        /// <returns></returns>
        protected abstract DdiConnectionInfos getConnectionInfos();

        /// <summary>
        /// informs whether the DDI is connected to a database instance
        /// </summary>
        /// <returns></returns>
        protected abstract bool getConnected();
        /// <summary>
        /// gives the current java data as a proper .NET DateTime, given its index in the SELECT statement field list
        /// </summary>
        protected abstract DateTime? getDataAsDateTime(int index);

        #endregion abstract methods, to be implemented

        /// <summary>
        /// Says if the DDI provider was called by a non managed code app, such as Visionminer Studio (managed code : Visual Studio project, .NET assembly ; no managed code : legacy code projects i.e. pre VS.NET,
        /// NET not available on the target (Visionminer Studio ; Visionminer & Leonardo Advisor)).
        /// </summary>
        /// <returns></returns>
        private bool GetCalledByNonDotNetAssembly()
        {
            if (!(_calledByNonDotNetExeOrDll.HasValue))
            {
                // Evaluated once and cached for the life of the instance, so later calls from
                // other callers reuse the first answer. GetCallingAssembly here sees the method
                // that called this one inside this class, so the comparison is normally true.
                _calledByNonDotNetExeOrDll = Assembly.GetCallingAssembly() == Assembly.GetExecutingAssembly();
            }
            return _calledByNonDotNetExeOrDll.Value;
        }


        /// <summary>
        /// default constructor
        /// </summary>
        public DdiXImplHelper()
        {
            Kernel.OutputDebugString("IN public DdiXImplHelper()");
            // Warm up "Called by" code path
            GetCalledByNonDotNetAssembly();
            Kernel.OutputDebugString("OUT of public DdiXImplHelper()");
        }

        /// <summary>
        /// DDIXLib.IDdi/DDIXLib.IDdiEx#Connect
        /// </summary>
        /// <param name="ConfigurationName"></param>
        /// <param name="User"></param>
        /// <param name="Password"></param>
        protected virtual void connect(string ConfigurationName, string User, string Password)
        {
            SecureString sspassword = Password.ToSecureString(false);
            connect(ConfigurationName, User, sspassword);
        }

        /// <summary>
        /// DDIXLib.IDdi/DDIXLib.IDdiEx#Connect
        /// user can be empty (connect as the application), or a string of the following form : base.login for base.java
        /// </summary>
        /// <param name="ConfigurationName"></param>
        /// <param name="User"></param>
        /// <param name="Password"></param>
        protected virtual void connect(string ConfigurationName, string User, SecureString Password)
        {
            throw new NotImplementedException("connect(string ConfigurationName, string User, SecureString Password) not implemented.");
        }

        /// <summary>
        /// returns the name of the column, filling Type, Len, Dec and Null with column information
        /// 
        /// https://docs.microsoft.com/en-us/dotnet/api/microsoft.data.sqlclient.sqlmetadata.sqldbtype?view=sqlclient-dotnet-core-3.0#Microsoft_Data_SqlClient_SqlMetaData_SqlDbType
        /// </summary>
        /// <remarks>
        /// DDIXLib.IDdi#Describe, DDIXLib.IDdiEx#Describe, 
        /// </remarks>
        protected virtual string describe(short nField, out int Type, out int Len, out short Dec, out int Null)
        {
            // The COM interface numbers fields from 1, so field 1 is row 0 of the schema table.
            // Passing 0 or a value above the row count throws.
            DataRow rschema = currentSelectSchema.Rows[nField - 1]; // indexes in DDi interface are 1 based, not 0 based.
            string columnName = (string)rschema["ColumnName"];

            // Type
            object providerType = rschema[SchemaTableColumn.ProviderType]; // can contain : System.Data.SqlTypes.SqlByte; in every case, it's an usable type (System.Data.SqlDbType / Odbc...)
            // The fallback to DataType runs only when ProviderType is DBNull and the property has
            // not disabled it. Any failure inside is swallowed, so providerType stays DBNull and
            // Type ends up 0.
            if ((providerType == System.DBNull.Value) && !DisableDataTypeAsAlternativeIfProviderTypeIsNull)
            {
                // fallback on DataType (we should not do that, OLE DB Doc wants us to store the .NET type in DataType, but SQLServer in particular, doesn't really process it this way)
                try
                {
                    object dbDataType = rschema[SchemaTableColumn.DataType];
                    if (dbDataType != null)
                    {
                        Type dataType;
                        Type typeOfDbDataType = dbDataType.GetType(); // runtimeTypeType.UnderlyingSystemType
                        // A Type stored directly in the schema row is used as is. Anything else,
                        // such as a type name string, goes through the general converter.
                        if ((typeOfDbDataType == runtimeTypeType) || (typeOfDbDataType.IsSubclassOf(runtimeTypeType)))
                        {
                            dataType = (Type)dbDataType;
                        }
                        else
                        {
                            dataType = (Type)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(Type), dbDataType);
                        }
                        // The conversion goes from the .NET type to a Sql type and then to
                        // SqlDbType. The result replaces providerType, so the normal mapping below
                        // handles it like any other provider value.
                        // (a column listing's own table holds Sql types already: CreateDdiColumnsDataTable)
                        providerType = Converter.SqlTypeToSqlDbType(Converter.IsSqlType(dataType) ? dataType : Converter.SystemTypeToSqlType(dataType), true);
                    }
                }
                catch (Exception)
                {
                }
            }

            // by default SchemaTableColumn.ProviderType returns the value of ColumnAttribute.TypeName, (i.e. Int, Decimal ...)
            if (System.DBNull.Value == providerType)
            {
                // Zero reports an unknown type to the host when neither ProviderType nor the
                // fallback gave a value.
                Type = (int)DDI_DataTypes.TYP_UNKNOWN; // invalid type
            }
            else
            {
                try
                {
                    SqlDbType sqlDbType = getProviderTypeAsSqlDbType(providerType);
                    // Some value of ProviderType does not exist in System.Data.SqlDbType, we have to transform some of them into some of valid values :
                    DDI_DataTypes type = getDDITypeFromSqlDbType(sqlDbType);
                    Type = (int)type;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // ColumnSize is cast directly to int, so a DBNull or long value in the schema row
            // throws here.
            Len = (int)rschema["ColumnSize"];
            object numericScale = rschema["NumericScale"];  // DBNull.Value, for types other than numeric 
            if (System.DBNull.Value == numericScale)
            {
                Dec = 0;
            }
            else
            {
                int decValue = (int)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(int), numericScale);
                // The scale is narrowed to short without a check. A value above 32767 wraps.
                Dec = (short)decValue;
            }
            object allowDBNull = rschema["AllowDBNull"]; // can contain DBNull.Value ! (IBM DB2 ODBC driver for instance)
            // A missing or DBNull AllowDBNull is reported as nullable (1), and only an explicit
            // false gives 0.
            if ((allowDBNull == null) || (allowDBNull == DBNull.Value))
            {
                Null = 1;  // accept null ! It's a bad default choice, but in order to be compatible with the previous DDiX, we keep it
            }
            else
            {
                Null = ((bool)allowDBNull) ? 1 : 0;
            }

            return columnName;
        }

        /// <summary>
        /// Similar to the describe methond except that it has an additional parameter on how to handle extended column attributes. For example extended attributes
        /// could be specific description of the columns from Microsoft SQL Server. These extended attributes are put into the parameter of type object.
        /// 
        /// By default, describeEx calls describe, and add the column itself in the dictionary.
        /// </summary>
        protected virtual Dictionary<object, object> describeEx(short nField, out int Type, out int Len, out short Dec, out int Null)
        {
            // The dictionary always holds ColumnNamePropName. getCurrentColumns reads that key
            // without checking, so an override must keep it.
            var dict = new Dictionary<object, object>();
            string columnName = describe(nField, out Type, out Len, out Dec, out Null);
            dict[ColumnNamePropName] = columnName;
            return dict;
        }

        /// <summary>
        /// DDIXLib.IDdi/IDdiEx/IDdiCustomW#FirstColumn
        /// DDiX interface method. Returns the number of columns described by the path. When the path is the name of a table, this method returns the number of columns of the table
        /// </summary>
        /// <param name="Name">path : full name of a table, part of a name of a table or part of a name branch of the data source (with escaping or quoting if needed)</param>
        protected virtual int firstColumn(string Name)
        {
            try
            {
                // Previous describe, select and date-map state is dropped before the new column
                // list is built. Without this, a stale date map would keep reformatting fields of
                // the new result.
                internalAbortIntegration();
                abortIntegration();
                // getColumns runs a select on the path. The rows it returns become the result set
                // that later GetData and NextData calls read through the columns-or-tables reader.
                currentColumnsOrTablesDT = getColumns(Name);
                // The schema is rebuilt from the in-memory table, so getFieldCount and describe
                // now report on the description rows instead of the query that produced them.
                currentSelectSchema = ZalviRo.Data.Helper.SchemaTableFromDataTable(currentColumnsOrTablesDT);
                indexCurrentColumnsOrTables = 0;
                return currentColumnsOrTablesDT.Rows.Count;
            }
            catch (Exception e)
            {
                if (GetCalledByNonDotNetAssembly())
                {
                    // Unmanaged callers get a fresh exception carrying only the formatted message.
                    // Managed callers get the original exception with its stack.
                    throw new Exception(ExceptionBase.GetMessage(true, e));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// DDIXLib.IDdi/IDdiEx/IDdiCustomW#FirstTable
        /// DDiX interface method, returns a DataTable that representes the tables matching the given mask
        /// </summary>
        /// <param name="Mask">path or part of a path</param>
        protected virtual int firstTable(string Mask)
        {
            try
            {
                // The same reset as firstColumn, so a table listing never mixes with state left by
                // an earlier select or describe.
                internalAbortIntegration();
                abortIntegration();
                currentColumnsOrTablesDT = getTables(Mask);
                currentSelectSchema = ZalviRo.Data.Helper.SchemaTableFromDataTable(currentColumnsOrTablesDT);
                indexCurrentColumnsOrTables = 0;
                return currentColumnsOrTablesDT.Rows.Count;
            }
            catch (Exception e)
            {
                if (GetCalledByNonDotNetAssembly())
                {
                    throw new Exception(ExceptionBase.GetMessage(true, e));
                }
                else
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// DDIXLib.IDdi/IDdiEx#getFieldCount
        /// </summary>
        protected virtual short getFieldCount()
        {
            // Checked before currentSelectSchema, because in columns-or-tables mode both are set
            // and the in-memory table's column count wins.
            if (this.hasColumnsOrTableDataReader()) // we just returned the result of describing columns or tables
            {
                return this.getColumnOrTableFieldCount();
            }
            else if (this.currentSelectSchema != null)  // an actual select statement has been issued, we just return the number of fields.
            {
                return (short)this.currentSelectSchema.Rows.Count;
            }
            else
            {
                // Throws when neither a describe nor a select has run since the last abort or
                // disconnect.
                throw new Exception("no field selected");
            }
        }

        /// <summary>
        /// DDIXLib.IDdi/IDdiEx#GetInfo
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/system.data.odbc.odbcinfo.aspx
        /// Get Information couples Info / dwReserved to take care of :
        ///     Get Info Call	                    - Result Type		            - Description
        ///     GetInfo(42, 0)	                    - VT_BSTR	                    - Returns the relations between two tables
        ///     GetInfo(13, 0)	                    - VT_BOOL	                    - Returns the connection status
        ///     GetInfo(18, 0)	                    - enum	                        - Returns the connection type
        ///     GetInfo(20001, 0)	                - VT_BSTR	                    - Returns a string of all the separator characters
        ///     GetInfo(20004, 0)                   - VT_UI2                        - Returns the number of repository for the login form ("Login Type" combobox) i.e. configurations for Diam
        ///     GetInfo(20005, n = 0..Count(20004)) - VT_BSTR                       - qui retourne D.D.I. Information du repository
        /// </remarks>
        protected virtual object getInfo(short Info, uint dwReserved)
        {
            switch(Info)
            {
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_RELATIONS:
                    return getRelationsForTwoTables();
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_CONN_STATUS:
                    return getConnected();
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_CONN_TYPE:
                    return getConnectionInfos().DDIId;
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_REMOTE_CONN_TYPE:
                    return getRemoteDdiId();
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_DELIMITERS:
                    return new string(getSeparators());
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_SERVICES:
                    DdiConnectionInfos infos = getConnectionInfos();
                    return (short)(infos.ParserRules.Forms.Count);
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_SERVICES_UNICODE:
                    {
                        DdiConnectionInfos infos2 = getConnectionInfos();
                        // dwReserved may equal Forms.Count and still pass this check. Only larger
                        // values are rejected here.
                        if (dwReserved > infos2.ParserRules.Forms.Count)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        return Helpers.BuildOneFormVariant(infos2, dwReserved);
                    }
                // Both the file-name and the content request return the file content.
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_SOURCE_FUNCTIONS_FILENAME:
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_SOURCE_FUNCTIONS_CONTENT:
                    {
                        return getSourceFunctions();
                    }
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_CONN_INFO:
                    {
                        return Helpers.BuildDdiConnectionInfoVariant(getConnectionInfos());
                    }
                // Always false: this base class does not report support for asynchronous queries.
                case (short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_ISSUE_QUERIES_ASYNCH_EX:
                    {
                        return false;
                    }
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// for internal use only. Called by getInfo, when Info is at 42
        /// </summary>
        protected virtual string getRelationsForTwoTables()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// DDIXLib.IDdi/IDdiEx/#SetInfo
        /// </summary>
        /// <remarks>
        /// Set Information to take care of :
        ///     Set Info Call  	    Input Type	          	Description
        ///         SetInfo(42, 0)	    VT_BSTR	                Gets the relationship between two tables
        ///         SetInfo(7, 0)	    VT_I4                   Sets the quiet mode when data is not 0, the verbose mode otherwise
        ///         SetInfo(31000,0)    VT_BOOL                 Indicates whether the control is processing first level data.
        ///         SetInfo(43,0)       VT_BSTR                 Sets username and password. Initialize the data source with the data access values supplied from the FTM Client.
        /// </remarks>
        protected virtual void setInfo(short Info, object data)
        {
            switch(Info)
            {
                case (short)IDdi_IDdiEx_SetInfo_Infos.DDIX_SET_RELATIONS:
                    this.setTablesForGetRelations((string)data);
                    break;

                case (short)IDdi_IDdiEx_SetInfo_Infos.DDIX_SET_VERBOSITY:
                    // The data must box an int: any other boxed type makes the cast throw
                    // InvalidCastException.
                    if((int)data != 0)
                    {
                        this.setQuietMode(true);
                    }
                    else
                    {
                        this.setQuietMode(false);
                    }
                break;
                // Accepted and ignored.
                case (short)IDdi_IDdiEx_SetInfo_Infos.DDIX_SET_IN_FIRST_LEVEL_DATA:
                    break;
                
                case (short)IDdi_IDdiEx_SetInfo_Infos.DDIX_SET_USER:
                    this.setConfigObject(data);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// For internal use only. Called by method setInfo.
        /// Sets username and password. Initialize the data source with the data access values supplied from the FTM Client.
        /// </summary>
        protected virtual void setConfigObject(object configObject)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// for internal use only. Called by the method setInfo, when Info is at 42
        /// </summary>
        protected virtual void setTablesForGetRelations(string twoTables)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// gives the Type value (vendor specific)
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        protected virtual string getColumnNativeType(int n)
        {
            // n is 1-based, like describe. This reads ProviderType directly with no DataType
            // fallback, so a DBNull there fails in the converter.
            System.Data.SqlDbType sqlDbType = this.getProviderTypeAsSqlDbType(currentSelectSchema.Rows[n - 1]["ProviderType"]);
            return sqlDbType.ToString();
        }

        /// <summary>
        /// updates currentSelectSchema by calling buildCurrentSelectSchema
        /// </summary>
        protected virtual void updateCurrentSelectSchema()
        {
            currentSelectSchema = buildCurrentSelectSchema();
        }

        /// <summary>
        /// retrieves the type of the column has a System.Data.SqlDbType
        /// </summary>
        /// <param name="providerType"></param>
        /// <returns></returns>
        /// https://dev.mysql.com/doc/dev/connector-net/8.0/html/T_MySql_Data_MySqlClient_MySqlDbType.htm
        protected virtual SqlDbType getProviderTypeAsSqlDbType(object providerType)
        {
            return (SqlDbType)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(SqlDbType), providerType);
        }

        /// <summary>
        /// transforms the sql db types into ddi data types
        /// </summary>
        /// <param name="sqldbtype"></param>
        /// <returns></returns>
        protected virtual DDI_DataTypes getDDITypeFromSqlDbType(SqlDbType sqldbtype)
        {
            return Ddi.Common.Helper.SqlDbType2DDIDataType(sqldbtype, false);
        }

        /// <summary>
        /// counts how many table names does contain the path ? this depends on the separator ('.' in SQL server for instance) and the delimiters ('[x].[y].[z]' for instance)
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        protected virtual int getTableNameLevel(string path)
        {
            // Example: with '.' as separator, "[x].[y].[z]" splits into three names, so the level
            // is 3.
            return this.splitPath(path).Count();
        }

        /// <summary>
        /// (ldmConfiguration settings is the same as Jade).
        /// "The Visionminer formatter uses a pair of brackets [] delimiters inside formula to delimit tables and
        /// fields names from a connected database.
        /// 
        /// In case you have one or more table(s) (or field(s)) whose name contain "white spaces", you can specify non blanck
        /// delimiters ([] are also the MS-Access delimiters). This is useful in case your database organizes its tables
        /// in a hierarchical space (in 3 levels like Oracle/Microsoft-SQLServer or even in 4 levels like ADABAS)."
        /// </summary>
        protected virtual char[] getDelimiters()
        {
            return getConnectionInfos().ParserRules.Delimiters;
        }

        /// <summary>
        /// (ldmConfiguration settings is the same as Jade) Sets the separator character as in
        /// [Schema.Table1] . [Schema.Table2]
        /// If you specify a hierarchy in your formulas, you have to specify which character will be used to distinguish
        /// between these levels. In order to avoid any mistake we recommand to take a "character" that is not commonly
        /// used inside table or column description. For instance if you have "." as a separator and on table description
        /// contains such character like TEST.MSC then the driver will not recognize it !!!
        /// </summary>
        protected virtual char[] getSeparators()
        {
            return getConnectionInfos().Separators;
        }

        /// <summary>
        /// The remote provider
        /// </summary>
        protected virtual DdiConnectionInfos.DdiIds getRemoteDdiId()
        {
            return DdiConnectionInfos.DdiIds.None;
        }

        /// <summary>
        /// The source functions base file name (without extension, ending by "_" which is expected to be ISO8859_1). We'll have to check if a file with
        /// a name ending by a culture name (for instance "_ANSI" for .NET culture Windows-1252 [case sensitive sort order]) or an Windows European language lcid for
        /// the following languages : English is 9 (lcid 1033), French is C (12) (lcid 1036), Spanish is A (10) (lcid 1034). In this case, we'll just load it (since 11.3).
        /// </summary>
        protected virtual string getSourceFunctionsBaseFileName()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// gets the content of the source functions
        /// </summary>
        protected virtual string getSourceFunctions()
        {
            string EncodingName = this.getSourceFunctionsBaseFileName();
            ZalviRo.dordelix.Misc.Ini ini = new ZalviRo.dordelix.Misc.Ini();
            string FullPath = System.IO.Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOInstallFolder(), EncodingName);
            string sExt = ".FN";
            // The path has no extension at this point. The helper appends ".FN" and picks a
            // language-specific variant when one exists.
            string FullPathPlusEncoding = Unsafe.Helpers.FindFileAccordingToLCIDGivenFullPath(FullPath, sExt);
            String sf = String.Empty;

            // The reader is disposed even if ReadToEnd throws. A missing file makes
            // OpenStreamReaderWithEncoding fail, and that exception reaches GetInfo.
            using (System.IO.StreamReader sr = ZalviRo.dordelix.IO.Streams.OpenStreamReaderWithEncoding(FullPathPlusEncoding))
            {
                sf = sr.ReadToEnd();
            }
            return sf;
        }



        /// <summary>
        /// Edits a specific configuration, creating it if needed. If $configurationName is set, use it, don't prompt (vetoable if locked). After returning the result, if configurationName is the Current VisionConfiguration, load it (it will recopy the delimiters, formulas and so on ...)
        /// </summary>
        /// <param name="configurationName">ConfigurationName that has to be edited, is passed "as is" from the Visionminer Studio editor (in particular, placeholders have not been substitued !)</param>
        /// <param name="hwnd">window used in the call to ShowWindow GWL_HWNDPARENT to show a modal dialog box : hwnd means in most's case the hwnd of the formatter run from Visionminer Studio, but c-tree uses GWL_HWNDPARENT</param>
        /// <param name="extra"></param>
        protected virtual object editConfiguration(string configurationName, IntPtr hwnd, object extra)
        {
            MessageBox.Show(new ZalviRo.Core.Forms.Win32Window(hwnd), "in DdiXImplHelper/editConfiguration() for [" + configurationName + "]", Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return null;
        }

        #region internal private methods. Not to be overriden

        protected string describe(int nField, out int Type, out int Len, out short Dec, out int Null)
        {
            return this.describe((short)nField, out Type, out Len, out Dec, out Null);
        }

        private string getData(int Index)
        {
            return this.getData((short)Index);
        }

        private string internalGetData(int index)
        {
            return internalGetData((short)index);
        }

        /// <summary>
        /// In the case of decription of columns of a given table (or in the case of description of tables matching a mask), we have to describe these columns (wheteher their tables) in the method DDiX.FirstColumn/describeEx, and this description has to be stored in a DataTable, that we will use as a DataReader in the methods DDiX.FirstData and DDiX.NextData.
        /// </summary>
        protected bool hasColumnsOrTableDataReader()
        {
            return currentColumnsOrTablesDT != null;
        }

        /// <summary>
        /// We have described table(s) and column(s) using FirstTable and FirstColumn, and the resulting how to have to be output by successive calls to FirstData/NextData,
        /// which excpect the provided DbDataReader to be set on the first row of query result.
        /// </summary>
        protected DbDataReader getColumnsOrTablesDataReader()
        {
            // Each call returns a new reader positioned before the first row of the in-memory
            // table.
            return currentColumnsOrTablesDT.CreateDataReader();
        }

        /// <summary>
        /// returns false if the reader does not have row anymore.
        /// </summary>
        /// <returns></returns>
        protected virtual bool nextColumnOrTable()
        {
            if (this.currentColumnsOrTablesDT != null)
            {
                // Past the last row this returns false, and the index stays out of range, so
                // getColumnOrTableData must not be called again until the next reset.
                indexCurrentColumnsOrTables++;
                return (indexCurrentColumnsOrTables < this.currentColumnsOrTablesDT.Rows.Count);
            }
            return false;
        }

        /// <summary>
        /// if I'm not in GetColumns nor GetTables mode, just returns the innocent value of 0 (like before)
        /// </summary>
        /// <returns></returns>
        protected virtual short getColumnOrTableFieldCount()
        {
            if (this.currentColumnsOrTablesDT != null)
            {
                return (short)this.currentColumnsOrTablesDT.Columns.Count;
            }
            return 0;
        }

        /// <summary>
        /// Method used while we have described table(s) and column(s) using FirstTable and FirstColumn, and we have to call FirstData/NextData.
        /// expected to return a native string (or convert to String). For example if the value is the result of unboxing of a ((System.Data.SqlTypes.SqlString) value), 
        /// then we must return SqlString.ToString ; (imports from Oracle Toad are an example of such code path)
        /// </summary>
        protected virtual string getColumnOrTableData(int index)
        {
            // Row selection comes from the internal cursor, column selection from the 1-based
            // interface index. Example: index 1 reads column 0 of the current row.
            return this.currentColumnsOrTablesDT.Rows[indexCurrentColumnsOrTables][index - 1].ToString(); // index in interface is 1 to N, not 0 to N-1
        }

        protected virtual DataTable getCurrentColumns()
        {
            DataTable dt = Common.Helper.CreateDdiColumnsDataTable();
            // Called right after firstData, so the field count and the describeEx calls refer to
            // the select just issued.
            short fieldcount = getFieldCount();
            for (short n = 0; n < fieldcount; n++)
            {
                short i = (short)(n + 1);
                int Type;
                int Len;
                short Dec;
                int Null;
                Dictionary<object, object> attributtes = this.describeEx(i, out Type, out Len, out Dec, out Null);
                string columnName = attributtes[ColumnNamePropName].ToString();
                object commentdescfield = DBNull.Value;
                if (attributtes.ContainsKey(ColumnCommentPropName))
                {
                    commentdescfield = attributtes[ColumnCommentPropName].ToString();
                }
                DataRow newrow = dt.NewRow();
                // Columns 0 and 6 both hold Type, once as a SqlByte and once as an int. Type
                // values above 255 are truncated in column 0.
                newrow[0] = (System.Data.SqlTypes.SqlByte)(byte)Type;
                newrow[1] = Len;
                newrow[2] = Dec;
                // Column names are wrapped in the configured delimiters so the host can parse
                // names that contain blanks or separators.
                newrow[3] = Common.Helper.AddDelimiter(columnName, getDelimiters());
                newrow[4] = commentdescfield;
                newrow[5] = this.getColumnNativeType(n + 1);
                newrow[6] = Type;
                newrow[7] = this.getColumnNativeType(n + 1);
                dt.Rows.Add(newrow);
            }
            return dt;
        }

        /// <summary>
        /// path must contain : table name.
        /// Returns a DataTable that matches the schema returned by the DDiX FirstColumn/describeEx, based upon the current connexion.
        /// </summary>
        /// <param name="path">can contain only the table name, or owner.tablename / catalog.owner.tablename</param>
        /// <returns></returns>
        protected virtual DataTable getColumns(string path)
        {
            // The path is concatenated into the SQL text as given, so it must already carry any
            // quoting its parts need.
            string sql = "select * from " + path;
            this.firstData(sql);
            return this.getCurrentColumns();
        }


        /// <summary>
        /// gets all the tables matching the given sql query
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected virtual DataTable getCurrentTables(string sql)
        {
            DataTable datatable_firsttable = Common.Helper.CreateDdiTablesDataTable();


            // Returns false on an empty result. The loop below is then skipped and an empty table
            // is returned.
            bool next = firstData(sql);  // doesn't call the public version, since it has side effects (closure and opening of a connection) 
            int fieldcount = getFieldCount();
            char[] separators = getSeparators();
            char[] delimiters = getDelimiters();

            while (next)
            {
                DataRow dr_firsttable = datatable_firsttable.NewRow();

                string tablename = "";
                // Every column except the last is a part of the name. Example: with three columns
                // owner, table and comment, the name becomes owner plus a separator plus the
                // table, and the comment goes to column 1. With a single column the name is empty
                // and that column is used as the comment.
                for (int i = 0; i < fieldcount - 1; i++)
                {
                    if (("" != tablename))
                    {
                        // No separator goes before the first part. GetSeparator receives the
                        // column position, so each hierarchy level may use its own separator
                        // character.
                        tablename = tablename + Common.Helper.GetSeparator(i, separators);
                    }
                    tablename = tablename + Common.Helper.AddDelimiter(getData(i + 1), delimiters);
                }

                // First column is Table Name
                dr_firsttable[0] = tablename;
                // Second column is Table Comment/Desc
                dr_firsttable[1] = getData(fieldcount);

                datatable_firsttable.Rows.Add(dr_firsttable);

                next = nextData();
            }
            return datatable_firsttable;
        }

        /// <summary>
        /// path must contain : table name
        /// path can contain the owner name : owner.tablename
        /// the catalog is not vendor independent, some vendors like for example Oracle do not support it, but some support it, like MSSQL.
        /// 
        /// returns a Table that contains three columns :
        /// 0 Field text (str 20)
        /// 1 Comments (str 35)
        /// 2 Field type (byte)*
        /// </summary>
        protected virtual DataTable getTables(string path)
        {
            string query = this.getTablesQuery(path);
            return this.getCurrentTables(query);
        }

        protected virtual bool internalFirstData(string sql)
        {
            try
            {
                bool result = firstData(sql);
                if (result)
                {
                    // The map is rebuilt only when the select returned a first row. On an empty
                    // result the previous map, if any, stays in place.
                    mapDateTimeFieldsToFormat = new Dictionary<short, DDI_DataTypes>();
                    int fieldcount = getFieldCount();
                    for (int i = 0; i < fieldcount; i++)
                    {
                        int Type;
                        int Len;
                        short Dec;
                        int Null;
                        // Every field is described once up front so internalGetData can format
                        // dates by a dictionary lookup on each call.
                        this.describe(i + 1, out Type, out Len, out Dec, out Null);
                        if ((Type == (int)DDI_DataTypes.TYP_TIMESTAMP) ||  (Type == (int)DDI_DataTypes.TYP_TIME) ||  (Type == (int)DDI_DataTypes.TYP_DATE))
                        {
                            // Keys are 1-based, matching the index the host passes to GetData.
                            mapDateTimeFieldsToFormat[(short)(i + 1)] = (DDI_DataTypes)Type;
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                if (GetCalledByNonDotNetAssembly())
                {
                    throw new Exception(ExceptionBase.GetMessage(true, e));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <remarks>http://msdn.microsoft.com/en-us/library/system.data.sqlclient.sqldatareader.getsqldatetime.aspx
        /// https://docs.microsoft.com/de-de/dotnet/api/system.data.sqldbtype</remarks>
        protected virtual string internalGetData(short index)
        {
            string getDataResult = null;
            bool format_already_done = false;
            DDI_DataTypes datetimetype = DDI_DataTypes.TYP_UNKNOWN;
            // Only fields recorded by internalFirstData are reformatted. Everything else,
            // including data read after IDdiEx.FirstData, goes straight to getData.
            if ((mapDateTimeFieldsToFormat != null) && (mapDateTimeFieldsToFormat.ContainsKey(index)))
            {
                // http://msdn.microsoft.com/en-us/library/system.datetime.aspx
                // http://msdn.microsoft.com/en-us/library/8kb3ddd4.aspx
                datetimetype = mapDateTimeFieldsToFormat[index];
                switch (datetimetype)
                {
                    case DDI_DataTypes.TYP_DATE:
                        format_already_done = true;
                        Nullable<DateTime> date = this.getDataAsDateTime(index);
                        if (!date.HasValue)
                        {
                            // A null date is returned as the single character U+0001, which the
                            // host reads as null in lookup mode.
                            getDataResult = "\x0001";// Peculiarity of the DDiX (this is not part of .NET functionality) when in TABLE Lookup Mode, 
                                                        // the last value displayed (if the cancel button is pressed) is Ctrl+A (a bit like Ctrl+Z in a text editor CPE).
                                                        // Use it as value for select lines returning null as value !
                                                        // In -In lookupmode only- Vision interprets 0x001 as null when assigned to a var.
                        }
                        else
                        {
                            // Produces an ODBC date escape. Example: 2021-03-04 becomes {d
                            // '2021-03-04'}.
                            getDataResult = "{" + date.Value.ToString("\"\\d\" \\'yyyy-MM-dd\\'\\}");
                        }
                        break;
                    case DDI_DataTypes.TYP_TIME:
                        format_already_done = true;
                        Nullable<DateTime> time = this.getDataAsDateTime(index);
                        if (!time.HasValue)
                        {
                            getDataResult = "\x0001";// Peculiarity of the DDiX (this is not part of .NET functionality) when in TABLE Lookup Mode, 
                                                        // the last value displayed (if the cancel button is pressed) is Ctrl+A (a bit like Ctrl+Z in a text editor CPE).
                                                        // Use it as value for select lines returning null as value !
                                                        // In -In lookupmode only- Vision interprets 0x001 as null when assigned to a var.
                        }
                        else
                        {
                            // Example: 14:05:09 becomes {t '14:05:09'}.
                            getDataResult = "{" + time.Value.ToString("\\t \\'HH:mm:ss\\'\\}");
                        }
                        break;
                    case DDI_DataTypes.TYP_TIMESTAMP:
                        format_already_done = true;
                        Nullable<DateTime> timestamp = this.getDataAsDateTime(index);
                        if (!timestamp.HasValue)
                        {
                            getDataResult = "\x0001";// Peculiarity of the DDiX (this is not part of .NET functionality) when in TABLE Lookup Mode, 
                                                        // the last value displayed (if the cancel button is pressed) is Ctrl+A (a bit like Ctrl+Z in a text editor CPE).
                                                        // Use it as value for select lines returning null as value !
                                                        // In -In lookupmode only- Vision interprets 0x001 as null when assigned to a var.
                        }
                        else
                        {
                            // Example: {ts '2021-03-04 14:05:09.123'}, with milliseconds always
                            // given as three digits.
                            getDataResult = "{" + timestamp.Value.ToString("\\t\\s \\'yyyy-MM-dd HH:mm:ss.fff\\'\\}");
                        }
                        break;
                }
            }
            if (!format_already_done)
            {
                getDataResult = this.getData(index);
            }
            return getDataResult;
        }

        /// <summary>
        /// Close all the describes, datatables...
        /// </summary>
        protected virtual void internalAbortIntegration()
        {
            // All three must be cleared together. DoingTablesOrColumns and getFieldCount decide
            // their mode from which of these is non-null.
            currentColumnsOrTablesDT = null;
            currentSelectSchema = null;
            mapDateTimeFieldsToFormat = null;
        }

        #endregion internal private methods. Not to be overriden

        #region methods implementing the IDdi/IDdiEx interfaces, you have not to override them.

        /// <summary>
        /// The base state is cleared first, so the derived abort never sees stale tables or schema.
        /// </summary>
        void DDIXLib.IDdi.AbortIntegration()
        {
            internalAbortIntegration();
            abortIntegration();
        }

        void DDIXLib.IDdi.Connect(string ConfigurationName, string User, string Password)
        {
            try
            {
                connect(ConfigurationName, User, Password);
            }
            catch (Exception e)
            {
                // Logged before the rethrow, because unmanaged callers receive only the message,
                // not the stack.
                Kernel.OutputDebugString(ExceptionBase.GetMessage(true, e) + System.Environment.NewLine + e.StackTrace);
                if (GetCalledByNonDotNetAssembly())
                {
                    throw new Exception(ExceptionBase.GetMessage(true, e));
                }
                else
                {
                    throw;
                }
            }
        }

        string DDIXLib.IDdi.Describe(short nField, out int Type, out int Len, out short Dec, out int Null)
        {
            return describe(nField, out Type, out Len, out Dec, out Null);
        }
        void DDIXLib.IDdi.Disconnect()
        {
            // The order is clear local state, abort running work, and only then close the
            // connection.
            this.internalAbortIntegration();
            this.abortIntegration();
            this.disconnect();
        }


        int DDIXLib.IDdi.ExecDirect(string SQL)
        {
            return this.execDirect(SQL);
        }

        int DDIXLib.IDdi.FirstColumn(string Name)
        {
            return firstColumn(Name);
        }

        private Assembly GetFirstCallingAssembly()
        {
            var stackFrames = new System.Diagnostics.StackTrace().GetFrames(); // http://stackoverflow.com/questions/9753355/get-first-caller-calling-getmethodbase

            var withoutFirst = stackFrames.Last();

            var firstCallingMethod = stackFrames.Select(data => data.GetMethod()).ToList().Last();

            var stackTrace = System.Environment.StackTrace;

            var executingAssembly = Assembly.GetExecutingAssembly();

            return null;
        }

        bool DDIXLib.IDdi.FirstData(string SQL)
        {
            // Through IDdi the date map is built. IDdiEx.FirstData calls firstData directly and
            // skips it.
            return this.internalFirstData(SQL);
        }

        int DDIXLib.IDdi.FirstTable(string Mask)
        {
            return firstTable(Mask);
        }
        string DDIXLib.IDdi.GetData(short Index)
        {
            return this.internalGetData(Index);
        }

        short DDIXLib.IDdi.GetFieldCount()
        {
            return getFieldCount();
        }

        object DDIXLib.IDdi.GetInfo(short Info, uint dwReserved)
        {
            return getInfo(Info, dwReserved);
        }

        bool DDIXLib.IDdi.NextData()
        {
            return this.nextData();
        }


        void DDIXLib.IDdi.SetInfo(short Info, object data)
        {
            try
            {
                setInfo(Info, data);
            }
            catch (Exception)
            {
                throw;
            }
        }

        void DDIXLib.IDdi.SetQuietMode(bool bQuietMode)
        {
            setQuietMode(bQuietMode);
        }

        /// <summary>
        /// The ANSI and Unicode entry points share internalGetData. The int index is narrowed to
        /// short.
        /// </summary>
        string DDIXLib.IDdiCustom.GetDataA(int Index)
        {
            return internalGetData(Index);
        }

        string DDIXLib.IDdiCustomW.GetDataW(int Index)
        {
            return internalGetData(Index);
        }

        void DDIXLib.IDdiEx.AbortIntegration()
        {
            this.internalAbortIntegration();
            this.abortIntegration();
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        string DDIXLib.IDdiEx.CallBatchJobsDlgProc(int hwnd)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        void DDIXLib.IDdiEx.CallBatchRunProc(int hwnd, String SQL, String Desc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        string DDIXLib.IDdiEx.CallRetrieveQueryDlgProc(int hwnd)
        {
            throw new NotImplementedException();
        }

        void DDIXLib.IDdiEx.Connect(String ConfigurationName, String User, String Password)
        {
            this.connect(ConfigurationName, User, Password);
        }

        string DDIXLib.IDdiEx.Describe(short nField, out int Type, out int Len, out short Dec, out int Null)
        {
            return describe(nField, out Type, out Len, out Dec, out Null);
        }

        void DDIXLib.IDdiEx.Disconnect()
        {
            // Unlike IDdi.Disconnect, this variant neither clears the cached tables or schema nor
            // calls abortIntegration.
            disconnect();
        }

        int DDIXLib.IDdiEx.ExecDirect(string SQL)
        {
            return execDirect(SQL);
        }

        int DDIXLib.IDdiEx.FirstColumn(string Name)
        {
            return firstColumn(Name);
        }

        bool DDIXLib.IDdiEx.FirstData(string SQL)
        {
            return firstData(SQL);
        }

        int DDIXLib.IDdiEx.FirstTable(string Mask)
        {
            return firstTable(Mask);
        }

        /// <remarks>
        /// Most of the time, overloads won't have to call this method, but wrap it into another with same semantics but another name, since IDdi already uses name GetData
        /// </remarks>
        string DDIXLib.IDdiEx.GetData(short Index)
        {
            return internalGetData(Index);
        }

        short DDIXLib.IDdiEx.GetFieldCount()
        {
            return getFieldCount();
        }

        object DDIXLib.IDdiEx.GetInfo(short Info, uint dwReserved)
        {
            return getInfo(Info, dwReserved);
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        object DDIXLib.IDdiEx.NativeSQL2VisionSQL(object SQL, int dwFlags)
        {
            throw new NotImplementedException();
        }

        bool DDIXLib.IDdiEx.NextData()
        {
            return this.nextData();
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        string DDIXLib.IDdiEx.RunCommand(string Command)
        {
            throw new NotImplementedException();
        }

        void DDIXLib.IDdiEx.SetInfo(short Info, object data)
        {
            setInfo(Info, data);
        }

        void DDIXLib.IDdiEx.SetQuietMode(bool bQuietMode)
        {
            setQuietMode(bQuietMode);
        }

        #endregion  methods implementing the IDdi/IDdiEx interfaces, you have not to override them.



        /// <summary>
        /// https://stackoverflow.com/questions/538060/proper-use-of-the-idisposable-interface
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose only disconnects, and it skips the internal state reset that IDdi.Disconnect
            // performs.
            disconnect();
        }

        object IDdiConfigurationDefinitionLib.IDdiConfiguration.EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra)
        {
            return editConfiguration(ConfigurationName, hwnd, extra);
        }


        public IEnumerator<string[]> GetEnumerator()
        {
            throw new NotImplementedException();
        }
    }
}
