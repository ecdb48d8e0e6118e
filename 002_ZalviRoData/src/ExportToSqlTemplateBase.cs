/*
 * Prepares a database table to receive an export and creates it when needed. Option flags decide
 * whether an existing table is dropped, truncated or deleted from. CreateTable then builds a
 * CREATE TABLE statement whose column types come from the helper's DataColumns, runs it on the
 * given transaction and raises events before and after. CreateTable also fills
 * iDataColumnsExtraInfos, and convertDataTableValueToObjectForParameter later reads that array by
 * column index, so values can only be converted after CreateTable has run. Subclasses override the
 * type-name and exception-classification hooks to suit their provider.
 */
using ZalviRo.Data.DataColumnExtendedProperties;
using System;
using System.Data;

namespace ZalviRo.Data
{
    /// <summary>
    /// The constructor casts the command from cnx.CreateCommand to TDbCommand, so both type
    /// arguments must belong to the same provider.
    /// </summary>
    public class ExportToSqlTemplateBase<TDbConnection, TDbCommand> where TDbConnection : IDbConnection where TDbCommand : IDbCommand
    {

        public delegate void PreCreateTableEvent(object sender, PreCreateTableEventArgs ea);
        public delegate void PostCreateTableEvent(object sender, PostCreateTableEventArgs ea);

        public event PreCreateTableEvent OnPreCreateTable;
        public event PostCreateTableEvent OnPostCreateTable;

        protected TDbConnection cnx;
        /// <summary>
        /// The public DropTable uses this shared command. The private helpers create a new command
        /// on each call so they can attach a transaction.
        /// </summary>
        protected TDbCommand cmd;
        /// <summary>
        /// Holds one entry per helper column, in column order, and is filled only by CreateTable.
        /// An entry is null when its column has no extra info.
        /// </summary>
        protected IDataColumnExtraInfo[] iDataColumnsExtraInfos;

        public bool Cancel { get; set; }

        public int MaxExportedRows { get; set; }

        [Flags]
        public enum Options
        {
            Default = 0,
            // the default already fails on an existing target (its CREATE TABLE does)
            ThrowIfTargetAlreadyExist = Default,
            DropExistingTable = 1,
            LockTable = 2,

            TruncateExistingTable = 4,
            DeleteExistingTable = 8,
            TruncateOrDeleteExistingTable = 16,

            TableLock = 1024
        }
        /// <summary>
        /// When true, a helper with no columns makes CreateTable throw. When false, CreateTable
        /// raises the post event with Succeeded false and returns false without running any SQL.
        /// </summary>
        public bool DontIgnoreReadersWithNoColumns { get; set; }

        public ExportToSqlTemplateBase(TDbConnection cnx)
        {
            this.cnx = cnx;
            cmd = (TDbCommand)cnx.CreateCommand();
        }

        /// <summary>
        /// The table name is concatenated unquoted, so the caller must pass it already in the form
        /// the server accepts.
        /// </summary>
        public void DropTable(string sqlTableName)
        {
            string dropText = "drop table " + sqlTableName;
            cmd.CommandText = dropText;
            cmd.ExecuteNonQuery();
        }

        #region Extended methods

        /// <summary>
        /// A fresh command is disposed after each call, so the transaction never sticks to the
        /// shared cmd. The method returns the provider's affected-row count.
        /// </summary>
        private int ExecNonQuery(string sql, IDbTransaction transaction)
        {
            using (IDbCommand cmd = this.cnx.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                return cmd.ExecuteNonQuery();
            }
        }

        private int DropTable(string sqlTableName, IDbTransaction transaction)
        {
            string dropText = "drop table " + sqlTableName;
            return ExecNonQuery(dropText, transaction);
        }

        private int TruncateTable(string sqlTableName, IDbTransaction transaction = null)
        {
            string truncateText = "truncate table " + sqlTableName;
            return ExecNonQuery(truncateText, transaction);
        }

        private int DeleteTable(string sqlTableName, IDbTransaction transaction = null)
        {
            string deleteText = "delete from " + sqlTableName;
            return ExecNonQuery(deleteText, transaction);
        }
        #endregion

        /// <summary>
        /// Same as the transactional overload, with no transaction.
        /// </summary>
        public virtual bool CreateTable(IExportToSqlHelper exportToSqlHelper, string sqlTableName)
        {
            return CreateTable(exportToSqlHelper, sqlTableName, transaction: null);
        }

        public virtual bool CreateTable(IExportToSqlHelper exportToSqlHelper, string sqlTableName, IDbTransaction transaction)
        {
            // The pre event fires before the column check, so handlers also see helpers that have
            // no columns.
            if (OnPreCreateTable != null)
            {
                OnPreCreateTable(this, new PreCreateTableEventArgs()
                {
                    Connection = cnx,
                    IExportToSqlHelper = exportToSqlHelper,
                    SqlTableName = sqlTableName,
                    Transaction = transaction
                });
            }

            if (exportToSqlHelper.Columns.Count == 0)
            {
                if (this.DontIgnoreReadersWithNoColumns)
                    throw new Exception("Data reader provided to create [" + sqlTableName + "] has no column.");
                else
                {
                    if (OnPostCreateTable != null)
                    {
                        OnPostCreateTable(this, new PostCreateTableEventArgs()
                        {
                            Connection = cnx,
                            IExportToSqlHelper = exportToSqlHelper,
                            SqlTableName = sqlTableName,
                            Transaction = transaction,
                            Succeeded = false
                        });
                    }
                    return false;
                }
            }

            // Example: the columns Id (int) and Name (string, MaxLength 50) give "create table T("
            // + quoted Id + " int," + quoted Name + " nvarchar(50))".
            string createVariableText = "create table " + sqlTableName + "(";
            iDataColumnsExtraInfos = new IDataColumnExtraInfo[exportToSqlHelper.Columns.Count];
            for (int i = 0; i < exportToSqlHelper.Columns.Count; i++)
            {
                DataColumn dc = exportToSqlHelper.Columns[i];
                string quotedColumnName = Helper.QuoteSqlServerIdentifier(dc.ColumnName);

                if (i != 0)
                {
                    createVariableText += ",";
                }
                createVariableText += quotedColumnName;
                createVariableText += " ";
                // A null result leaves treatStringAs at Default, so the type is chosen from the
                // column's .NET type.
                var iDataColumnExtraInfo = IUpdateDataColumnDefaultImpl.GetExtraInfo(dc, false, false);
                iDataColumnsExtraInfos[i] = iDataColumnExtraInfo;
                TreatStringAsEnum treatStringAs = TreatStringAsEnum.Default;
                if (iDataColumnExtraInfo != null)
                {
                    treatStringAs = (TreatStringAsEnum)iDataColumnExtraInfo.TreatStringAs;
                }
                // Date and Time go through the virtual getSqlDbTypeString, which a subclass can
                // override. Any other non-default value becomes nvarchar(4000).
                switch (treatStringAs)
                {
                    case TreatStringAsEnum.Date:
                        createVariableText += getSqlDbTypeString(SqlDbType.Date);
                        break;
                    case TreatStringAsEnum.Time:
                        createVariableText += getSqlDbTypeString(SqlDbType.Time);
                        break;
                    case TreatStringAsEnum.Default:
                        Type t = dc.DataType;
                        // decimal also maps to float, and byte widens to smallint. Any type not
                        // listed falls through to nvarchar.
                        if (t == typeof(double) || t == typeof(decimal) || t == typeof(float))
                        {
                            createVariableText += "float";
                        }
                        else if (t == typeof(int))
                        {
                            createVariableText += "int";
                        }
                        else if (t == typeof(short) || t == typeof(byte))
                        {
                            createVariableText += "smallint";
                        }
                        else if (t == typeof(long))
                        {
                            createVariableText += "bigint";
                        }
                        else if (t == typeof(DateTime))
                        {
                            createVariableText += "datetime";
                        }
                        else
                        {
                            int maxLength = dc.MaxLength;
                            // DataColumn.MaxLength is -1 when no limit is set, so an unlimited or
                            // non-positive length becomes 4000.
                            if (maxLength <= 0)
                            {
                                maxLength = 4000;
                            }
                            // Example: MaxLength 8000 becomes nvarchar(max) on a SqlConnection but
                            // nvarchar(8000) on any other connection.
                            createVariableText += "nvarchar(" + (maxLength > 4000 && cnx is System.Data.SqlClient.SqlConnection ? "max" : maxLength.ToString()) + ")";
                        }
                        break;
                    default:
                        createVariableText += "nvarchar(4000)";
                        break;
                }
            }
            createVariableText += ")";

            // If the CREATE fails, the exception propagates and no post event is raised. The row
            // count returned here is not used.
            ExecNonQuery(createVariableText, transaction);

            if (OnPostCreateTable != null)
            {
                OnPostCreateTable(this, new PostCreateTableEventArgs()
                {
                    Connection = cnx,
                    IExportToSqlHelper = exportToSqlHelper,
                    SqlTableName = sqlTableName,
                    Transaction = transaction,
                    Succeeded = true
                });
            }

            return true;
        }

        protected bool startExport(IExportToSqlHelper exportToSqlHelper, string sqlTableName, Options options)
        {
            return startExport(exportToSqlHelper, sqlTableName, options, transaction: null);
        }

        protected bool startExport(IExportToSqlHelper exportToSqlHelper, string sqlTableName, Options options, IDbTransaction transaction)
        {
            // The cast keeps the numeric flag values as they are.
            ExportToSqlOptions exportToSqlOptions = (ExportToSqlOptions)options;
            return startExport(exportToSqlHelper, sqlTableName, exportToSqlOptions, transaction);
        }

        protected bool startExport(IExportToSqlHelper exportToSqlHelper, string sqlTableName, ExportToSqlOptions options, IDbTransaction transaction)
        {
            // The result stays true when an existing table was emptied and reused. Only
            // CreateTable can make it false.
            bool SqlTableCreated = true;

            bool createTable = true;

            // The branches are checked in this order and only the first flag that is set acts, so
            // setting several flags runs one action.
            if (options.HasFlag(ExportToSqlOptions.DropExistingTable))
            {
                try
                {
                    // Drop errors, such as a table that does not exist, are swallowed. createTable
                    // stays true, so the table is always recreated afterwards.
                    DropTable(sqlTableName, transaction);
                }
                catch (Exception)
                {
                    /* ignore */
                }
            }
            else if (options.HasFlag(ExportToSqlOptions.TruncateExistingTable))
            {
                try
                {
                    TruncateTable(sqlTableName, transaction);
                    createTable = false;
                }
                catch (Exception ex)
                {
                    // The error is rethrown only when the hook classifies it as something other
                    // than a missing object. With the base hook, which returns false, every
                    // failure falls through to CreateTable.
                    if (IsNOTNonExistingObjectException(ex))
                        throw;
                }
            }
            else if (options.HasFlag(ExportToSqlOptions.DeleteExistingTable))
            {
                try
                {
                    DeleteTable(sqlTableName, transaction);
                    createTable = false;
                }
                catch (Exception ex)
                {
                    if (IsNOTNonExistingObjectException(ex))
                        throw;
                }
            }
            else if (options.HasFlag(ExportToSqlOptions.TruncateOrDeleteExistingTable))
            {
                try
                {
                    TruncateTable(sqlTableName, transaction);
                    createTable = false;
                }
                catch (Exception ex)
                {
                    // A truncate failure that the hook says is not a missing object is retried as
                    // DELETE. If the DELETE itself throws, that exception propagates.
                    if (IsNOTNonExistingObjectException(ex))
                    {
                        DeleteTable(sqlTableName, transaction);
                        createTable = false;
                    }
                }
            }

            try
            {
                if (createTable)
                {
                    SqlTableCreated = CreateTable(exportToSqlHelper, sqlTableName, transaction);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return SqlTableCreated;

        }

        protected string getSqlDbTypeString(SqlDbType sqldbType)
        {
            // Passing -1 means no length or precision was given.
            return getSqlDbTypeString(sqldbType, -1, -1);
        }
        protected string getTypeString(SqlDbType sqldbType, int len)
        {
            return getSqlDbTypeString(sqldbType, len, -1);
        }

        /// <summary>
        /// The base knows only Date and Time and maps both to datetime. Every other type throws
        /// ArgumentException, so subclasses override this for their own type names.
        /// </summary>
        protected virtual string getSqlDbTypeString(SqlDbType sqldbType, int len, int dec)
        {
            switch (sqldbType)
            {
                case SqlDbType.Date:
                    return "datetime";
                case SqlDbType.Time:
                    return "datetime";
                default:
                    throw new ArgumentException("not implemented for " + sqldbType.ToString());
            }
        }

        /// <summary>
        /// index is the column's position and must match the order CreateTable used to fill
        /// iDataColumnsExtraInfos.
        /// </summary>
        protected virtual object convertDataTableValueToObjectForParameter(object obj, int index)
        {
            IDataColumnExtraInfo iDataColumnExtraInfo = iDataColumnsExtraInfos[index];
            if (iDataColumnExtraInfo == null)
            {
                return obj;
            }
            switch (iDataColumnExtraInfo.TreatStringAs)
            {
                case TreatStringAsEnum.Default:
                    return obj;
                case TreatStringAsEnum.Date:
                case TreatStringAsEnum.Time:
                // Every treated-as value other than Default is converted from a string. Values
                // must be string or DBNull, otherwise the cast below throws.
                default:
                    if (obj is DBNull)
                    {
                        return obj;
                    }
                    string vs = (string)obj;
                    object o = iDataColumnExtraInfo.ConvertStringFromNativeToTreatedAs(vs);
                    if (o is DateTime)
                    {
                        DateTime dt = (DateTime)o;
                        // Years before 1900 are clamped and the time of day is kept. For example,
                        // 0001-01-01 13:05 becomes "1900-01-01 13:05:00.000".
                        if (dt.Year < 1900)
                        {
                            dt = new DateTime(1900, 1, 1, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                        }
                        // The value is formatted with the invariant culture so it does not depend
                        // on the machine's locale.
                        vs = dt.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                        return vs;
                    }
                    return o;
            }
        }
        /// <summary>
        /// The base versions of all four hooks return false. startExport calls
        /// IsNOTNonExistingObjectException to decide whether a truncate or delete failure is
        /// rethrown.
        /// </summary>
        protected virtual bool IsNonExistingDatabaseException(Exception ex)
        {
            return false;
        }
        protected virtual bool IsNonExistingObjectException(Exception ex)
        {
            return false;
        }
        protected virtual bool IsNOTNonExistingDatabaseException(Exception ex)
        {
            return false;
        }
        protected virtual bool IsNOTNonExistingObjectException(Exception ex)
        {
            return false;
        }
    }
}
