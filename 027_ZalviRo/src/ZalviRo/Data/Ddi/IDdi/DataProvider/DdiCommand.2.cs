/*
 * Runs SQL for ADO.NET through the native Ddi interface. The command text and its parameter
 * collection are turned into SQL, the connection's DdiDb runs it, and the native result handle is
 * either wrapped in a data reader or read for a single value. Before plain text runs, parameter
 * names found outside quoted literals are replaced by each parameter's SQL value, and an optional
 * callback receives the original and rewritten SQL. Two private CommandType values outside the
 * enum send reader calls to table or column listing instead. Every execute path needs an open
 * connection whose DdiDb was created by its Open.
 */
using ZalviRo.ggotools.InteropServices;
using ZalviRo.ggotools.Misc;
using ZalviRo.ggotools.Strings;
using D7DCCXLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class DdiCommand : DbCommand, IDbCommand
    {
        class PARAM
        {
            public string name;
            public string value;
        }

        /// <summary>
        /// These values lie outside the defined CommandType members. The CommandType setter accepts
        /// them, and ExecuteDbDataReader sends them to table listing (TableName) or column listing
        /// (ColumnsName), passing the command text as the argument.
        /// </summary>
        private const CommandType TableName = (CommandType)0x10000000;
        private const CommandType ColumnsName = (CommandType)0x20000000;

        private DdiConnection m_connection;
        private DdiTransaction m_txn;
        private string m_sCmdText;
        private System.Data.UpdateRowSource m_updatedRowSource;
        private DdiParameterCollection m_parameters;
        private CommandType commandType = CommandType.Text;

        public override bool DesignTimeVisible { get { return false; } set { } }

        /// <summary>
        /// Passed to each DdiDataReader this command creates; DdiColumnsDataReader does not receive
        /// it.
        /// </summary>
        public bool TreatDateTimeAsVarChar { get; set; }


        /// <summary>
        /// When set, reworkSQL calls it after every rewrite with the original and rewritten SQL,
        /// even when no parameter was replaced.
        /// </summary>
        public OnSqlUpdated OnSqlUpdated { get; set; }


        public DdiCommand()
        {
            // Each constructor creates the parameter collection bound to this command, so
            // Parameters is never null.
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

        public override string CommandText
        {
            get { return m_sCmdText; }
            set { m_sCmdText = value; }
        }

        public override int CommandTimeout
        {
            get { return 0; }
            // Only 0 is accepted, which matches the getter's fixed 0; any other value throws
            // NotSupportedException.
            set
            {
                if (0 != value)
                    throw new NotSupportedException();
            }
        }

        public override CommandType CommandType
        {
            get { return commandType; }
            set
            {
                // The switch runs on int so the two private values can sit beside the enum members
                // as case labels. StoredProcedure and any other value throw and leave the current
                // type unchanged.
                switch ((int)value)
                {
                    case (int)CommandType.StoredProcedure:
                        throw new NotSupportedException();
                    case (int)CommandType.Text:
                    case (int)CommandType.TableDirect:
                    case (int)TableName:
                    case (int)ColumnsName:
                        commandType = value;
                        return;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        protected override DbConnection DbConnection
        {
            get { return m_connection; }
            // Switching to a different connection clears the transaction, since a transaction
            // belongs to one connection; assigning the same connection keeps it. The cast throws
            // InvalidCastException for a connection that is not a DdiConnection.
            set
            {
                if (m_connection != value)
                    Transaction = null;
                m_connection = (DdiConnection)value;
            }
        }

        /// <summary>
        /// Follows the same rules as DbConnection, but is typed as IDbConnection, so any other
        /// IDbConnection implementation fails at the cast.
        /// </summary>
        public IDbConnection Connection
        {
            get { return m_connection; }
            set
            {
                if (m_connection != value)
                    Transaction = null;
                m_connection = (DdiConnection)value;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return m_parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return m_txn; }
            set { m_txn = (DdiTransaction)value; }
        }

        public override System.Data.UpdateRowSource UpdatedRowSource
        {
            get { return m_updatedRowSource; }
            set { m_updatedRowSource = value; }
        }

        public override void Cancel()
        {
            throw new NotSupportedException();
        }

        protected override DbParameter CreateDbParameter()
        {
            // The new parameter is added to this command's collection on creation. It is bound to
            // the connection current at that moment, and a later change of connection does not
            // update it.
            DbParameter param = new DdiParameter()
            {
                DdiConnection = (DdiConnection)DbConnection
            };
            m_parameters.Add(param);
            return param;
        }

        public override int ExecuteNonQuery()
        {
            if (m_connection == null || m_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            // The native handle is not needed after the count is returned. It is queued in the
            // finally block and released when the using block ends, whether Execute returns or
            // throws.
            using (AutoReleaseComObjects AutoRelease = new AutoReleaseComObjects())
            {
                D7DCCXLib.IDdi I = null;
                try
                {
                    string sql = reworkSQL(m_sCmdText);
                    return m_connection.DdiDb.Execute(sql, out I, CommandType.Text);
                }
                finally
                {
                    if (I != null) AutoRelease.Add(I);
                }
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (m_connection == null || m_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            D7DCCXLib.IDdi I;

            // Reader handles are not released here: the returned reader receives the handle, and a
            // nonzero count from the native call becomes its hasRows flag.
            switch ((int)commandType)
            {
                case (int)TableName:
                    // Table listing uses the reader constructor without a connection, unlike the
                    // other two branches.
                    int hasEnugh = m_connection.DdiDb.ExecuteTables(m_sCmdText, out I);
                    return new DdiDataReader(I, TreatDateTimeAsVarChar, behavior, hasEnugh != 0);

                case (int)ColumnsName:

                    int results = m_connection.DdiDb.ExecuteColumns(m_sCmdText, out I);
                    return new DdiColumnsDataReader(I, m_connection, behavior, results != 0);

                case (int)CommandType.TableDirect:
                case (int)CommandType.Text:
                default:
                    string sql;
                    // TableDirect treats the text as a table name and skips parameter
                    // substitution, while Text goes through reworkSQL first. Example: CommandText
                    // "orders" becomes "select * from orders".
                    if (commandType == CommandType.TableDirect)
                        sql = "select * from " + m_sCmdText;
                    else
                        sql = reworkSQL(m_sCmdText);

                    int num_row = m_connection.DdiDb.ExecuteReader(sql, out I);

                    return new DdiDataReader(I, m_connection, TreatDateTimeAsVarChar, behavior, num_row != 0);

            } // switch

        }


        /// <summary>
        /// Dispatches like ExecuteDbDataReader, with these differences: it uses
        /// CommandBehavior.Default, calls Execute instead of ExecuteReader for text, passes no
        /// connection to the readers, and builds the column reader without a hasRows value.
        /// </summary>
        public IDataReader OLD_ExecuteReader()
        {
            if (m_connection == null || m_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            D7DCCXLib.IDdi I;

            switch ((int)commandType)
            {
                case (int)TableName:
                    {
                        int hasEnugh = m_connection.DdiDb.ExecuteTables(m_sCmdText, out I);
                        return new DdiDataReader(I, TreatDateTimeAsVarChar, CommandBehavior.Default, hasEnugh != 0);
                    }

                case (int)ColumnsName:
                    {
                        m_connection.DdiDb.ExecuteColumns(m_sCmdText, out I);

                        return new DdiColumnsDataReader(I);
                    }

                case (int)CommandType.TableDirect:
                case (int)CommandType.Text:
                default:
                    {
                        string sql;
                        if (commandType == CommandType.TableDirect)
                            sql = "select * from " + m_sCmdText;
                        else
                            sql = reworkSQL(m_sCmdText);

                        int results = m_connection.DdiDb.Execute(sql, out I, CommandType.Text);
                        return new DdiDataReader(I, TreatDateTimeAsVarChar, CommandBehavior.Default,
                            results != 0);
                    }
            }
        }
        public override object ExecuteScalar()
        {
            if (m_connection == null || m_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            D7DCCXLib.IDdi I = null;

            // The handle is aborted and then released in the finally block, which also runs when
            // GetData throws.
            using (AutoReleaseComObjects autoRelease = new AutoReleaseComObjects())
            {
                try
                {
                    string sql = reworkSQL(m_sCmdText);
                    int results = m_connection.DdiDb.Execute(sql, out I, CommandType.Text);

                    // A result count of zero gives null; otherwise the first value is returned.
                    if (0 == results) return null;
                    // Reads native column 1, the first column, following the same 1-based indexing
                    // as DdiColumnsDataReader's i + 1.
                    return I.GetData(1);
                }
                finally
                {
                    if (I != null)
                    {
                        I.AbortIntegration();
                        autoRelease.Add(I);
                    }
                }
            }
        }

        public override void Prepare()
        {
            // Not really needed.
        }

        /// <summary>
        /// Explicit IDisposable implementation. The private Dispose(bool) it calls has an empty
        /// body, so neither the connection nor the transaction is released.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {

        }

        private string reworkSQL(string sql)
        {
            string[] sqls = sql.Split('\'');

            string before = string.Empty;
            string after = string.Empty;

            bool isValue = false;
            // Set once a quoted piece has been seen; from then on each outside piece starts with
            // the quote that closed the preceding literal.
            bool isFirst = false;
            for (int j = 0; j < sqls.Length; j++)
            {

                if (isValue)
                {
                    // Restores the opening quote that Split removed; the literal text itself is
                    // not changed.
                    sqls[j] = "'" + sqls[j];
                    isFirst = true;

                    before = before + sqls[j] + "\r\n";
                }
                else
                {
                    string conversion = sqls[j];
                    if (isFirst)
                        conversion = "'" + conversion;

                    // A fresh copy of all parameters is made for each outside piece, so the
                    // removals below affect only this piece.
                    List<DdiParameter> plist = new List<DdiParameter>();
                    plist.AddRange(m_parameters.GetList());

                    List<paramsPos> poslist = new List<paramsPos>();
                    // Scan start within conversion. It moves past each inserted value, so
                    // replacement text is never searched again for parameter names.
                    int fromIndex = 0;
                    // Each pass replaces the earliest match of any remaining parameter. A
                    // parameter stays in the list after a replacement, so its later occurrences
                    // are handled in later passes; it is removed only when it has no match at or
                    // after fromIndex.
                    while (plist.Count != 0)
                    {
                        paramsPos pos = null;

                        List<DdiParameter> removeAfterLoop = new List<DdiParameter>();
                        foreach (DdiParameter param in plist)
                        {
                            // @test 1 should not be mixed with @test2 between 2 findings.

                            int i = conversion.IndexOf(param.ParameterName, fromIndex);
                            // Rejects matches followed by a letter or digit, so @id does not match
                            // inside @id2; an underscore or other punctuation after the name
                            // counts as its end. Example: in "x=@id2 and y=@id", @id is first
                            // found at 2, rejected because '2' follows, then accepted at 13.
                            while (i >= 0)
                            {
                                string next = conversion.SmartSubString(i + param.ParameterName.Length, 1);

                                // Find but not start like 'text @test 2' (space or end of strings)
                                if (next == string.Empty || !char.IsLetterOrDigit(next[0]))
                                    break;

                                i = conversion.IndexOf(param.ParameterName, i + 1);
                            }

                            // Continue
                            if (i >= 0)
                            {
                                if (pos == null)
                                {
                                    pos = new paramsPos()
                                    {
                                        param = param,
                                        pos = i
                                    };
                                }
                                else
                                {
                                    // Only a strictly smaller index wins, so on equal positions
                                    // the parameter earlier in the list is kept.
                                    if (i < pos.pos)
                                    {
                                        pos.param = param;
                                        pos.pos = i;
                                    }
                                }
                            }
                            else
                            {
                                removeAfterLoop.Add(param);
                            }
                        }

                        // remove from loop
                        foreach (DdiParameter param in removeAfterLoop)
                            plist.Remove(param);

                        // if find strat replacing
                        if (pos != null)
                        {
                            string value = pos.param.GetSQLValue();

                            conversion = conversion.SmartSubString(0, pos.pos) +
                                        value +
                                         conversion.SmartSubString(pos.pos + pos.param.ParameterName.Length);

                            // Example: replacing @id2 at 2 with "7" gives "x=7 and y=@id" and
                            // fromIndex 3, so the next pass finds @id at 10.
                            fromIndex = pos.pos + value.Length;

                        }
                    } // while

                    after = after + sqls[j] + "\r\n";
                    after = after + conversion + "\r\n";

                    sqls[j] = conversion;

                }
                isValue = !isValue;
            } // for every strings surounded by quotes


            // Finalize
            string strRet = string.Empty;
            // Pieces already carry their restored quotes, so they are joined with no separator.
            for (int ijj = 0; ijj < sqls.Length; ijj++)
                // finalize
                strRet += (sqls[ijj]);
            if (OnSqlUpdated != null)
                OnSqlUpdated(new SqlUpdatedEventArgs() { originalSql = sql, newSql = strRet });
            return strRet;

        }

        /// <summary>
        /// Holds the earliest match found in one pass: the parameter and its index in the current
        /// piece.
        /// </summary>
        class paramsPos
        {
            public DdiParameter param;
            public int pos;
        }
    }
}
