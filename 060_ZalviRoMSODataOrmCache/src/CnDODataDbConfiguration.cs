using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace ZalviRo.MS.OData.OrmCache
{
    /// <summary>
    /// EF6 configuration of the cache context: the SQLite providers its store model (CnDOData.ssdl) names.
    /// Named on the context, so EF does not search this assembly's types for a configuration.
    /// </summary>
    public class CnDODataDbConfiguration : DbConfiguration
    {
        public CnDODataDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // the provider's own instance, as EF takes it from a config file's provider entry
            var services = (DbProviderServices)typeof(SQLiteProviderFactory).Assembly
                .GetType("System.Data.SQLite.EF6.SQLiteProviderServices").GetField("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetProviderServices("System.Data.SQLite", services);
        }

        /// <summary>
        /// SQLite names databases where SQL Server names schemas: each time the context's connection opens,
        /// its database file is attached once more as "dbo", so that SQL written as dbo.X (003's views) finds X.
        /// Transactions then begin deferred, so that they lock only the database they write (main), not dbo.
        /// </summary>
        public static void NameDatabaseDbo(System.Data.Common.DbConnection connection)
        {
            var sqlite = connection as SQLiteConnection;
            if (sqlite == null) return;
            if (sqlite.State == System.Data.ConnectionState.Closed) sqlite.ConnectionString += ";Default IsolationLevel=ReadCommitted";
            sqlite.StateChange += (sender, e) =>
            {
                if (e.CurrentState != System.Data.ConnectionState.Open || string.IsNullOrEmpty(sqlite.FileName)) return;
                using (var command = sqlite.CreateCommand())
                {
                    command.CommandText = "select count(*) from pragma_database_list where name = 'dbo'";
                    if (System.Convert.ToInt32(command.ExecuteScalar()) != 0) return;
                    command.CommandText = "attach database @file as dbo";
                    command.Parameters.AddWithValue("@file", sqlite.FileName);
                    command.ExecuteNonQuery();
                }
            };
        }
    }
}
