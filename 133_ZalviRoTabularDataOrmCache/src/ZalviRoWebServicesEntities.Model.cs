using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using ZalviRo.Core.Strings;
using ZalviRo.Data;

namespace ZalviRo.TabularData.OrmCache
{
    /// <summary>
    /// The mapping of the cache tables where the database-first model files are not named (a
    /// configured connection, e.g. SQLite): the tables of the schema TabularData.sql, which creates
    /// them when the database holds none. Off SQL Server the functions and procedures of the cache
    /// database are done here, with parameters.
    /// </summary>
    public partial class ZalviRoWebServicesEntities
    {
        static ZalviRoWebServicesEntities()
        {
            Database.SetInitializer(new ZalviRo.Driver.WCF.SchemaInitializer<ZalviRoWebServicesEntities>("TabularData.sql"));
        }

        /// <summary>
        /// DbFunctions.AddMinutes of the expiry queries, which SQLite's SQL lacks, bound to the
        /// context's connection each time it opens.
        /// </summary>
        private void BindStoreFunctions()
        {
            var connection = Database.Connection as System.Data.SQLite.SQLiteConnection;
            if (connection != null)
                connection.StateChange += (sender, e) =>
                {
                    if (e.CurrentState == ConnectionState.Open)
                        connection.BindFunction((System.Data.SQLite.SQLiteFunctionAttribute)Attribute.GetCustomAttribute(typeof(AddMinutesFunction), typeof(System.Data.SQLite.SQLiteFunctionAttribute)), new AddMinutesFunction());
                };
        }

        /// <summary>
        /// AddMinutes(time, minutes) in SQLite's SQL: the time the minutes later, null for a null argument.
        /// </summary>
        [System.Data.SQLite.SQLiteFunction(Name = "AddMinutes", Arguments = 2, FuncType = System.Data.SQLite.FunctionType.Scalar)]
        private class AddMinutesFunction : System.Data.SQLite.SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull || args[1] == null || args[1] is DBNull)
                    return DBNull.Value;
                DateTime time = args[0] as DateTime? ?? DateTime.Parse(Convert.ToString(args[0], System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
                return time.AddMinutes(Convert.ToDouble(args[1], System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        internal static void MapTables(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<CacheCatalog>().ToTable("CacheCatalog").HasKey(data => data.ID);
            modelBuilder.Entity<Info>().ToTable("Info").HasKey(data => data.ID)
                .HasRequired(data => data.CacheCatalog).WithMany(data => data.Infoes).HasForeignKey(data => data.CacheCatalog_ID);
            modelBuilder.Entity<Reference>().ToTable("Reference").HasKey(data => data.ID)
                .HasRequired(data => data.CacheCatalog).WithMany(data => data.References).HasForeignKey(data => data.CacheCatalog_ID);
        }

        private IDbDataParameter NewParameter(string name, object value)
        {
            IDbDataParameter parameter = Database.Connection.CreateCommand().CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// GetCurrentTimeUTC: the database's clock (UTC, to the second).
        /// </summary>
        private DateTime GetCurrentTimeUTCWithoutFunction()
        {
            long seconds = Database.SqlQuery<long>("SELECT CAST(strftime('%s', 'now') AS INTEGER)").Single();
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }

        /// <summary>
        /// GetObjectID/GetObjectID2: the id of the table named by the path's last identifier, null
        /// when there is no such table.
        /// </summary>
        private int? GetObjectIDWithoutFunction(string objName)
        {
            if (objName == null)
                return null;
            string[] identifiers = ZalviRo.Data.Helper.RemoveDelimiter(ZalviRo.Data.Helper.RemoveDelimiter(objName.SplitPath('.', '"')), new[] { '[', ']' });
            long? id = Database.SqlQuery<long?>("SELECT rowid FROM sqlite_master WHERE type = 'table' AND name = @name",
                NewParameter("@name", identifiers[identifiers.Length - 1])).FirstOrDefault();
            return id.HasValue ? (int?)id.Value : null;
        }

        /// <summary>
        /// TDC_AddRemoveReference: one reference more on the entry (release false) or one less (true).
        /// </summary>
        private int AddRemoveReferenceWithoutProcedure(int? cacheCatalog_ID, bool? release)
        {
            return Database.ExecuteSqlCommand("UPDATE \"Reference\" SET ReferenceCount = ReferenceCount + @delta, LastUpdateTimeUTC = @now WHERE CacheCatalog_ID = @id",
                NewParameter("@delta", release == true ? -1 : 1), NewParameter("@now", DateTime.UtcNow), NewParameter("@id", cacheCatalog_ID));
        }
    }
}
