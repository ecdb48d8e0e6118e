
/*
 * Adapts the SQL Server DbConnectionProvider base class so that it takes its staging database, SQL
 * Server DDI configuration name, user and password from the connection-info object given to the
 * constructor.
 */
namespace ZalviRo.TabularData.Ddi.IDdi
{
    internal class DbConnectionProvider : global::ZalviRo.Data.Ddi.SqlServer.DbConnectionProvider
    {
        /// <summary>
        /// Source of all four overridden values; each override forwards to it on every call,
        /// without caching.
        /// </summary>
        protected ISqlServerConnectionProviderConnectionInfo _ddiX;

        public DbConnectionProvider(ISqlServerConnectionProviderConnectionInfo ddiX)
            : base()
        {
            this._ddiX = ddiX;
        }

        public override string GetStagingDatabase()
        {
            return this._ddiX.GetStagingDatabase();
        }

        protected override string GetSqlServerDdiConfigurationName()
        {
            return this._ddiX.GetSqlServerDdiConfigurationName();
        }

        protected override string GetSqlServerUser()
        {
            return this._ddiX.GetSqlServerUser();
        }

        protected override System.Security.SecureString GetSqlServerPassword()
        {
            return this._ddiX.GetSqlServerPassword();
        }
    }
}
