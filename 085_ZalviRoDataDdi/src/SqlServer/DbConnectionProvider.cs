using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security;
using ZalviRo.Core.Strings;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.SqlServer
{
    /// <summary>
    /// Connection to the staging SQL Server (ADO.NET) and to the same server through its DDI
    /// configuration. Subclasses say which database, configuration and login to use.
    /// </summary>
    public abstract class DbConnectionProvider : IDbConnectionProvider
    {
        private IDbConnection _connection;
        private DDIXLib.IDdi _ddiConnection;

        public string ApplicationName { get; set; }

        public abstract string GetStagingDatabase();
        protected abstract string GetSqlServerUser();
        protected abstract SecureString GetSqlServerPassword();

        /// <summary>
        /// The DDI configuration of the SQL Server (an alias of the connection-cache server).
        /// </summary>
        protected virtual string GetSqlServerDdiConfigurationName()
        {
            return null;
        }

        public virtual string GetSqlServerServerName()
        {
            return Ddi.Common.Helper.GetSqlServerServerFromDdiConfig(GetSqlServerDdiConfigurationName());
        }

        protected virtual string GetConnectionString()
        {
            var password = GetSqlServerPassword();
            var builder = new SqlConnectionStringBuilder(Ddi.Common.Helper.GetSqlConnectionStringFromDdiServerName(GetSqlServerServerName(), GetStagingDatabase(), GetSqlServerUser(), password == null ? null : password.ToNonSecureString()));
            if (!string.IsNullOrEmpty(ApplicationName))
                builder.ApplicationName = ApplicationName;
            return builder.ConnectionString;
        }

        /// <summary>
        /// A new connection to the staging database: where the program's connectionStrings hold an
        /// entry named like the DDI configuration, through its providerName's factory (where SQL Server
        /// can't be had, e.g. System.Data.SQLite); else SQL Server at the configuration's server.
        /// </summary>
        protected virtual IDbConnection CreateConnection()
        {
            string name = GetSqlServerDdiConfigurationName();
            var setting = name == null ? null : ConfigurationManager.ConnectionStrings[name];
            if (setting == null || string.IsNullOrEmpty(setting.ProviderName))
                return new SqlConnection(GetConnectionString());
            var connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection();
            connection.ConnectionString = setting.ConnectionString;
            return connection;
        }

        public IDbConnection GetConnection(string whyItWillBeUsed = null)
        {
            if (_connection == null)
                _connection = CreateConnection();
            if (_connection.State != ConnectionState.Open)
                _connection.Open();
            return _connection;
        }

        public IDbConnection DetachConnection(string whyItIsDetached = null)
        {
            var connection = GetConnection(whyItIsDetached);
            _connection = null;
            return connection;
        }

        public void CloseConnection()
        {
            if (_connection != null)
                _connection.Dispose();
            _connection = null;
        }

        public DDIXLib.IDdi GetDdiConnection()
        {
            if (_ddiConnection == null)
            {
                var password = GetSqlServerPassword();
                var ddi = new D7DCCXLib.D7ConnectionFromCacheServerXClass();
                ddi.Connect(GetSqlServerDdiConfigurationName(), GetSqlServerUser() ?? string.Empty, password == null ? string.Empty : password.ToNonSecureString());
                _ddiConnection = ddi;
            }
            return _ddiConnection;
        }

        public void CloseDdiConnection()
        {
            if (_ddiConnection != null)
                _ddiConnection.Disconnect();
            _ddiConnection = null;
        }

        /// <summary>
        /// Opens the ADO.NET connection when connectIfNot is set (or when one is already held and was
        /// closed), and the DDI connection too when asked to ping it.
        /// </summary>
        public void EnsureConnected(bool connectIfNot = false, string source = null)
        {
            if (connectIfNot || _connection != null)
                GetConnection(source);
        }

        void IDbConnectionProvider.EnsureConnected(bool pingDdiToo, string whyItWillBeUsed)
        {
            GetConnection(whyItWillBeUsed);
            if (pingDdiToo)
                GetDdiConnection().GetInfo((short)GetInfoEnum.MI_GETINFO_CONNECTED, 0);
        }

        /// <summary>
        /// The login's default schema (SQL Server); null on a database without schemas (SQLite).
        /// </summary>
        public string GetUserDefaultSchema(string database = "", string whyItWillBeUsed = null)
        {
            var connection = GetConnection(whyItWillBeUsed);
            if (!(connection is SqlConnection))
                return null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = string.IsNullOrEmpty(database) ? "SELECT SCHEMA_NAME()" : "EXEC('SELECT SCHEMA_NAME()') -- " + database;
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// The user's schema, created when missing (SQL Server); null on a database without schemas (SQLite).
        /// </summary>
        public string GetOrCreateUserSchema(string user, string database = "", string whyItWillBeUsed = null)
        {
            var connection = GetConnection(whyItWillBeUsed);
            if (!(connection is SqlConnection))
                return null;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "IF SCHEMA_ID(@schema) IS NULL EXEC('CREATE SCHEMA ' + QUOTENAME(@schema)); SELECT @schema";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@schema";
                parameter.Value = user;
                command.Parameters.Add(parameter);
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        public virtual void Dispose()
        {
            CloseConnection();
            CloseDdiConnection();
        }
    }
}
