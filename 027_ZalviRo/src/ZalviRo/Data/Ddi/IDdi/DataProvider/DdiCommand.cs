/*
 * Implements an ADO.NET DbCommand that runs through the DdiDb of its DdiConnection. Text commands
 * are first rewritten by reworkSQL, which writes parameter values straight into the SQL but only
 * outside quoted literals. The command then runs through DdiDb.Execute, ExecuteReader,
 * ExecuteTables or ExecuteColumns, chosen by CommandType. Besides Text and TableDirect, two
 * provider-specific CommandType values select a table listing or a column listing, and the column
 * listing is turned into a DataTable with a .NET type for each column. Each execute method first
 * requires a connection whose State is Open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;

using ZalviRo.dordelix.InteropServices;
using ZalviRo.dordelix.Strings;

using D7DCCXLib;
using DDIXLib;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class DdiCommand : DbCommand, IDisposable
    {
        /// <summary>
        /// Name of the column appended to the column-listing table to hold the .NET type mapped for
        /// each listed column.
        /// </summary>
        private const string DotNetTypeColumnName = "DataType";
        /// <summary>
        /// Values outside the standard CommandType members; the setter accepts them, and
        /// ExecuteDbDataReader routes this one to ExecuteTables and the next to ExecuteColumns.
        /// </summary>
        private const CommandType LongRangeDirectCommandType = (CommandType)0x10000000;
        private const CommandType ColumnsCommandType = (CommandType)0x20000000;
        /// <summary>
        /// Ordinal, in the column-listing result, of the field read as a DDI_DataTypes code when
        /// the .NET type is mapped.
        /// </summary>
        private const int TypeIndexColumnOrdinal = 6;

        /// <summary>
        /// Passed to each DdiDataReader that ExecuteDbDataReader creates directly; the
        /// column-listing reader always gets false.
        /// </summary>
        public bool TreatDateTimeAsVarChar { get; set; }
        /// <summary>
        /// When set, reworkSQL invokes it after every rewrite with the original and the substituted
        /// SQL.
        /// </summary>
        public OnSqlUpdated OnSqlUpdated { get; set; }

        private DdiConnection m_connection;
        private CommandType commandType = CommandType.Text;
        private DdiTransaction m_txn;
        private string m_sCmdText;
        private UpdateRowSource m_updatedRowSource;
        private DdiParameterCollection m_parameters;

        /// <summary>
        /// Always false; assignments are ignored.
        /// </summary>
        public override bool DesignTimeVisible
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Every constructor creates a parameter collection bound to this command, so Parameters is
        /// never null.
        /// </summary>
        public DdiCommand()
        {
            m_parameters = new DdiParameterCollection(this);
        }

        public DdiCommand(string cmdText)
        {
            m_sCmdText = cmdText;
            m_parameters = new DdiParameterCollection(this);
        }

        public DdiCommand(string cmdText, DdiConnection connection)
        {
            m_sCmdText = cmdText;
            m_connection = connection;
            m_parameters = new DdiParameterCollection(this);
        }

        public DdiCommand(string cmdText, DdiConnection connection, DdiTransaction txn)
        {
            m_sCmdText = cmdText;
            m_connection = connection;
            m_txn = txn;
            m_parameters = new DdiParameterCollection(this);
        }

        public override System.String CommandText
        {
            get { return m_sCmdText; }
            set { m_sCmdText = value; }
        }

        /// <summary>
        /// Always reads as 0; setting any other value throws NotSupportedException.
        /// </summary>
        public override System.Int32 CommandTimeout
        {
            get { return 0; }
            set 
            {
                if (value != 0)
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Only Text, TableDirect and the two provider-specific values are accepted.
        /// StoredProcedure or any other value throws NotSupportedException, so an unsupported type
        /// is rejected when it is assigned rather than when the command runs.
        /// </summary>
        public override CommandType CommandType
        {
            get { return this.commandType; }
            set 
            {
                switch (value)
                {
                    case CommandType.Text:
                    case CommandType.TableDirect:
                    case ColumnsCommandType:
                    case LongRangeDirectCommandType:
                        this.commandType = value;
                        break;

                    default:
                        throw new System.NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Switching to a different connection clears Transaction first, while assigning the same
        /// connection keeps it. The cast throws InvalidCastException for a DbConnection that is not
        /// a DdiConnection.
        /// </summary>
        protected override System.Data.Common.DbConnection DbConnection
        {
            get { return m_connection; }
            set 
            {
                if (m_connection != value)
                    Transaction = null;

                m_connection = (DdiConnection)value;
            }
        }

        protected override System.Data.Common.DbParameterCollection DbParameterCollection
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// The cast accepts null but throws InvalidCastException for any transaction that is not a
        /// DdiTransaction.
        /// </summary>
        protected override System.Data.Common.DbTransaction DbTransaction
        {
            get { return m_txn; }
            set 
            {
                m_txn = (DdiTransaction)value;
            }
        }

        public override System.Data.UpdateRowSource UpdatedRowSource
        {
            get { return m_updatedRowSource; }
            set { m_updatedRowSource = value; }
        }

        public override void Cancel()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The new parameter gets the current connection and is also added to this command's
        /// collection. Because of that, reworkSQL substitutes it without a separate Add.
        /// </summary>
        protected override System.Data.Common.DbParameter CreateDbParameter()
        {
            System.Data.Common.DbParameter dbParam = new DdiParameter() { DdiConnection = (DdiConnection)DbConnection };
            m_parameters.Add(dbParam);
            return dbParam;
        }

        /// <summary>
        /// Runs the rewritten SQL as Text through DdiDb.Execute and returns its count. Any IDdi
        /// result is queued in the finally block, so the enclosing using releases it after the
        /// call, including when Execute throws.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            if (m_connection == null || m_connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");
            
            using (AutoReleaseComObjects objectReleaser = new AutoReleaseComObjects())
            {
                D7DCCXLib.IDdi I = null;
                try
                {
                    string sql = reworkSQL(m_sCmdText);

                    int iTablesExecuted = m_connection.DdiDb.Execute(sql, out I, System.Data.CommandType.Text);
                    return iTablesExecuted;
                }
                finally
                {
                    if (I != null)
                        objectReleaser.Add(I);
                }
            }
        }

        /// <summary>
        /// Picks the DdiDb call by commandType, with Text handled in the last branch. In every
        /// branch hasRows is true exactly when the call returns a nonzero count.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (m_connection == null || m_connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            D7DCCXLib.IDdi I = null;
            switch (commandType)
            {
                // Table listing: the command text goes to ExecuteTables unchanged, with no
                // parameter substitution, and the reader is created without a connection.
                case LongRangeDirectCommandType:
                    int iTablesExecuted1 = m_connection.DdiDb.ExecuteTables(m_sCmdText, out I);
                    return new DdiDataReader(I: I,
                        treatDateTimeAsVarChar: TreatDateTimeAsVarChar,
                        commandBehavior : behavior,
                        hasRows: iTablesExecuted1 != 0);
                // Column listing: the raw reader is read in full into a DataTable, so the caller
                // gets a DataTableReader over in-memory rows rather than a DdiDataReader.
                case ColumnsCommandType:
                    int iTablesExecuted2 = m_connection.DdiDb.ExecuteColumns(m_sCmdText, out I);

                    DdiColumnsDataReader columnsDataReader = new DdiColumnsDataReader(I, m_connection, behavior, iTablesExecuted2 != 0);

                    // now turn the columns reader into a data table and add the .NET type matching each column's DDI type
                    DataTable newDataTable = new DataTable();
                    newDataTable.Load(columnsDataReader);
                    // The extra column is added after Load, so it follows every column of the
                    // listing and starts empty in each row.
                    newDataTable.Columns.Add(DotNetTypeColumnName, typeof(System.String));

                    foreach (DataRow row in newDataTable.Rows)
                    {
                        // Example: a row whose type code is TYP_PACK or TYP_NUMERIC gets Decimal,
                        // TYP_TIME gets DateTime, and any code not listed falls to String.
                        DDI_DataTypes typIndex = (DDI_DataTypes)row[TypeIndexColumnOrdinal];
                        switch (typIndex)
                        {
                            case DDI_DataTypes.TYP_SMALLINT:
                                row[DotNetTypeColumnName] = typeof(System.Int16);
                                break;
                            case DDI_DataTypes.TYP_INTEGER:
                                row[DotNetTypeColumnName] = typeof(System.Int32);
                                break;
                            case DDI_DataTypes.TYP_FLOAT:
                                row[DotNetTypeColumnName] = typeof(System.Double);
                                break;
                            case DDI_DataTypes.TYP_PACK:
                            case DDI_DataTypes.TYP_NUMERIC:
                                row[DotNetTypeColumnName] = typeof(System.Decimal);
                                break;
                            case DDI_DataTypes.TYP_DATE:
                            case DDI_DataTypes.TYP_TIME:
                            case DDI_DataTypes.TYP_TIMESTAMP:
                                row[DotNetTypeColumnName] = typeof(System.DateTime);
                                break;
                            case DDI_DataTypes.TYP_BLOB:
                                row[DotNetTypeColumnName] = typeof(System.Byte[]);
                                break;
                            default:
                                row[DotNetTypeColumnName] = typeof(System.String);
                                break;
                        }
                    }

                    return newDataTable.CreateDataReader();
                default:
                    string stmt;
                    // TableDirect treats the command text as a table name and selects all of its
                    // columns. Like the table listing, it skips reworkSQL, so no parameters are
                    // substituted; only Text goes through reworkSQL.
                    if (commandType == CommandType.TableDirect)
                        stmt = "select * from " + m_sCmdText;
                    else
                        stmt = reworkSQL(m_sCmdText);

                    // Unlike ExecuteNonQuery and ExecuteScalar, this branch calls ExecuteReader,
                    // and the reader is given the connection.
                    int iTablesExecuted = m_connection.DdiDb.ExecuteReader(stmt, out I);
                    return new DdiDataReader(I: I,
                        connection: m_connection,
                        treatDateTimeAsVarChar: TreatDateTimeAsVarChar,
                        commandBehavior: behavior,
                        hasRows: iTablesExecuted != 0);
            }
        }

        /// <summary>
        /// Builds readers the older way: Execute instead of ExecuteReader for Text and TableDirect,
        /// CommandBehavior.Default throughout, and a column reader with no DataTable
        /// post-processing and no row flag.
        /// </summary>
        public IDataReader OLD_ExecuteReader()
        {
            if (m_connection == null || m_connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            D7DCCXLib.IDdi I = null;
            switch (commandType)
            {
                case LongRangeDirectCommandType:
                    int iTablesExecuted = m_connection.DdiDb.ExecuteTables(m_sCmdText, out I);
                    return new DdiDataReader(I, TreatDateTimeAsVarChar, CommandBehavior.Default, hasRows: iTablesExecuted != 0);
                case ColumnsCommandType:
                    int iDummy = m_connection.DdiDb.ExecuteColumns(m_sCmdText, out I);
                    return new DdiColumnsDataReader(I);
                default:
                    string stmt;
                    if (commandType == CommandType.TableDirect)
                        stmt = "select * from " + m_sCmdText;
                    else
                        stmt = reworkSQL(m_sCmdText);

                    int iRet = m_connection.DdiDb.Execute(stmt, out I, System.Data.CommandType.Text);
                    return new DdiDataReader(I, TreatDateTimeAsVarChar, CommandBehavior.Default, hasRows: iRet != 0);
            }
        }

        /// <summary>
        /// Returns the first column of the result only when Execute returns exactly 1; for 0 or any
        /// other count it returns null rather than DBNull.Value.
        /// </summary>
        public override Object ExecuteScalar()
        {            
            if (m_connection == null || m_connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");
            
            D7DCCXLib.IDdi I = null;
            using (AutoReleaseComObjects objectReleaser = new AutoReleaseComObjects())
            {
                try
                {
                    string sql = reworkSQL(m_sCmdText);

                    int iRet = m_connection.DdiDb.Execute(sql, out I, System.Data.CommandType.Text);
                    if (iRet != 1)
                        return null;

                    return I.GetData(1);
                }
                finally
                {
                    // Whenever a result object exists, AbortIntegration is called on it before
                    // release, whether or not a value was read.
                    if (I != null)
                    {
                        I.AbortIntegration();
                        objectReleaser.Add(I);
                    }
                }
            }
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// Calls the overridable Dispose and suppresses finalization. The override does nothing, so
        /// the connection and parameters are left untouched.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
        }

        class PARAM
        {
            public string name { get; set; }
            public string value { get; set; }
        }

        private string reworkSQL(string sql)
        {            
            string[] sqlCompoments = sql.Split(new char[] { '\'' });
            string newCommandText = string.Empty;
            string oldCommandText = string.Empty;
            bool inConstant = false;
            bool constantStarted = false;

            // find parameters
            for (int compIndex = 0; compIndex < sqlCompoments.Length; compIndex++)
            {
                // Inside a literal, the quote that Split removed is put back in front of the
                // piece, and from then on constantStarted stays true.
                if (inConstant == true)
                {
                    sqlCompoments[compIndex] = '\'' + sqlCompoments[compIndex];
                    constantStarted = true;
                    newCommandText += (sqlCompoments[compIndex] + Environment.NewLine);
                }
                else
                {
                    string sqlComponent = sqlCompoments[compIndex];
                    // After the first literal, every outside piece begins right after a closing
                    // quote, so that quote is put back here. Before any literal, the first piece
                    // has no quote in front of it.
                    if (constantStarted)
                        sqlComponent = '\'' + sqlComponent;

                    // Each outside piece starts with the full parameter list. The loop below
                    // replaces the earliest remaining match each round and drops any parameter no
                    // longer found at or after startIndex, ending when none remain.
                    List<DdiParameter> remainingParams = new List<DdiParameter>();
                    remainingParams.AddRange(m_parameters.GetList());
                    List<paramsPos> parmIndecies = new List<paramsPos>();
                    int startIndex = 0;

                    while (remainingParams.Count != 0)
                    {                        
                        paramsPos nextParam = null;
                        List<DdiParameter> removeList = new List<DdiParameter>();
                        foreach (DdiParameter param in remainingParams)
                        {
                            int assignIndex = sqlComponent.IndexOf(param.ParameterName, startIndex);

                            // A match counts only if the next character is not a letter or digit,
                            // so @p is not matched inside @p1. Example: in a=@p1 or b=@p, @p first
                            // hits index 2, sees the 1 after it, and moves on to index 11.
                            while (assignIndex >= 0)
                            {
                                string followingChar = ZalviRo.dordelix.Strings.Helper.SmartSubString(sqlComponent, assignIndex + param.ParameterName.Length, 1);
                                if (followingChar == string.Empty || !Char.IsLetterOrDigit(followingChar[0]))
                                    break;

                                // only the start of a longer name, look further
                                assignIndex = sqlComponent.IndexOf(param.ParameterName, assignIndex + 1);
                            }

                            if (assignIndex >= 0)
                            {
                                if (nextParam == null)
                                {
                                    nextParam = new paramsPos()
                                    {
                                        param = param,
                                        pos = assignIndex
                                    };
                                }
                                else
                                {
                                    // When several parameters match, the one at the lowest
                                    // position wins, so replacements run left to right. On a tie,
                                    // the parameter met first in collection order is kept.
                                    if (assignIndex < nextParam.pos)
                                    {
                                        nextParam.param = param;
                                        nextParam.pos = assignIndex;
                                    }
                                }
                            }
                            else
                            {
                                // A parameter with no match from startIndex onward is dropped,
                                // since later rounds only search further right.
                                removeList.Add(param);
                            }                            
                        }

                        foreach (DdiParameter removeparam in removeList)
                        {
                            remainingParams.Remove(removeparam);
                        }

                        if (nextParam != null)
                        {
                            // replace param
                            string value = nextParam.param.GetSQLValue();
                            // Example: a=@p1 or b=@p, where the SQL values of @p1 and @p are 2 and
                            // 1. @p1 at index 2 is replaced, giving a=2 or b=@p, and startIndex
                            // moves to 3. Then @p at index 9 is replaced, giving a=2 or b=1, and
                            // both parameters drop out in the next rounds.
                            sqlComponent = ZalviRo.dordelix.Strings.Helper.SmartSubString(sqlComponent, 0, nextParam.pos) + value + ZalviRo.dordelix.Strings.Helper.SmartSubString(sqlComponent, nextParam.pos + nextParam.param.ParameterName.Length);
                            // start looking for next param
                            startIndex = nextParam.pos + value.Length;
                        }
                    }

                    oldCommandText += (sqlCompoments[compIndex] + Environment.NewLine);
                    oldCommandText += (sqlComponent + Environment.NewLine);
                    // The rewritten piece replaces the original so that the join below picks it
                    // up.
                    sqlCompoments[compIndex] = sqlComponent;
                }

                // switch between "out of string" and "in string"
                inConstant = !inConstant;
            }

            string newSql = string.Empty;
            for (int i = 0; i < sqlCompoments.Length; i++)
            {
                newSql += sqlCompoments[i];
            }

            // The callback receives the SQL before and after substitution, even when nothing
            // changed.
            if (this.OnSqlUpdated != null)
            {
                this.OnSqlUpdated(new SqlUpdatedEventArgs() { originalSql = sql, newSql = newSql });
            }

            return newSql;
        }

        /// <summary>
        /// Pairs the earliest-matching parameter with its index in the current piece.
        /// </summary>
        class paramsPos
        {
            public DdiParameter param { get; set; }
            public int pos { get; set; }
        }
    }
}
