using System;
using System.Data.Common;
using System.Security.Principal;
using ZalviRo.Data.Ddi.IDdi.DataProvider;

namespace DVBLL.Ddi
{
    /// <summary>
    /// A DDI connection (the ADO.NET provider of 027 over the connection-cache server) opened for a DDI alias with the
    /// user's login, as the given Windows user when there is one; disposing closes it.
    /// </summary>
    public class IDbConnectionHolder : IDisposable
    {
        public IDbConnectionHolder(WindowsIdentity identity, string alias, string uid, string pwd)
        {
            var connectionString = new DbConnectionStringBuilder();
            connectionString["alias"] = alias;
            connectionString["User ID"] = uid ?? string.Empty;
            connectionString["Password"] = pwd ?? string.Empty;

            var connection = new DdiConnection(connectionString.ConnectionString);
            using (identity == null ? null : identity.Impersonate())
                connection.Open();
            DbConnection = connection;
        }

        public DbConnection DbConnection { get; private set; }

        public void Dispose()
        {
            DbConnection.Close();
        }
    }
}
