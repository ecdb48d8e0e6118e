/*
 * Supplies the cache database's connection details to the SQL Server connection provider base
 * class. The server name, database name, user and password come from the constructor. The
 * connection itself comes from the configured entry when that entry names a provider. The password
 * is always held as a SecureString; the string constructor converts it and can wipe the caller's
 * copy.
 */
using ZalviRo.Core.Strings;
using ZalviRo.Data.Ddi.SqlServer;
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Security;

namespace ZalviRo.TabularData.OrmCache.Infrastructure
{
    internal class DbConnectionProvider : ZalviRo.Data.Ddi.SqlServer.DbConnectionProvider, IDbConnectionProvider, IDisposable
    {
        private string _dataSource;
        private string _database;
        private string _userId;
        private SecureString _password;

        public DbConnectionProvider(string dataSource, string database, string userId, SecureString password)
        {
            _dataSource = dataSource;
            _database = database;
            _userId = userId;
            _password = password;
        }

        /// <summary>
        /// A null password leaves _password null. The copy is made read-only, and the source string
        /// is wiped in the finally block when wipePassword is true, so this happens even if the
        /// conversion fails; the caller should not rely on that string afterwards.
        /// </summary>
        public DbConnectionProvider(string dataSource, string database, string userId, string password, bool wipePassword = true)
        {
            _dataSource = dataSource;
            _database = database;
            _userId = userId;

            if (password != null)
            {
                try
                {
                    _password = password.ToSecureString(false);
                    _password.MakeReadOnly();
                }
                finally
                {
                    if (wipePassword)
                        password.Wipe(ZalviRo.Core.Strings.WipeBehavior.Deep);
                }
            }
        }

        /// <summary>
        /// The cache database's connectionStrings entry (ZalviRoWebServicesEntities), where the program
        /// names one with its provider (e.g. SQLite); else the SQL Server of the configuration.
        /// </summary>
        protected override IDbConnection CreateConnection()
        {
            ConnectionStringSettings configured = ConfigurationManager.ConnectionStrings["ZalviRoWebServicesEntities"];
            // With no entry, or an entry whose ProviderName is empty, the base class builds the
            // SQL Server connection from the values returned by the overrides below.
            if (configured == null || string.IsNullOrEmpty(configured.ProviderName))
                return base.CreateConnection();
            // The factory registered under the provider name creates the connection, which gets
            // the configured connection string and is returned without being opened.
            IDbConnection connection = DbProviderFactories.GetFactory(configured.ProviderName).CreateConnection();
            connection.ConnectionString = configured.ConnectionString;
            return connection;
        }

        /// <summary>
        /// These overrides return the values given to the constructor unchanged.
        /// </summary>
        protected override string GetSqlServerUser()
        {
            return _userId;
        }

        protected override SecureString GetSqlServerPassword()
        {
            return _password;
        }

        /// <returns>Name of the database</returns>
        public override string GetStagingDatabase()
        {
            return _database;
        }

        /// <summary>
        /// Retrieves the sql server's server name
        /// </summary>
        /// <returns>The sql server name</returns>
        public override string GetSqlServerServerName()
        {
            return _dataSource;
        }
    }
}
