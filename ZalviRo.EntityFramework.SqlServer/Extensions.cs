using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using ZalviRo.Data.SqlServer;

namespace ZalviRo.EntityFramework.SqlServer
{
    public static class Extensions
    {
        /// <summary>
        /// Deletes the rows of a table whose id column holds one of the given ids, batchSize ids per
        /// statement, the ids being passed as parameters.
        /// </summary>
        public static int RemoveByIds<T>(this DbContext context, string tableName, string idColumnName, IEnumerable<T> ids, int batchSize)
        {
            var allIds = ids.ToList();
            int removed = 0;
            for (int start = 0; start < allIds.Count; start += batchSize)
            {
                var batch = allIds.Skip(start).Take(batchSize).ToList();
                var names = batch.Select((id, i) => "@p" + i).ToList();
                var sql = string.Format("DELETE FROM {0} WHERE {1} IN ({2})", tableName, idColumnName, string.Join(", ", names));
                var parameters = batch.Select((id, i) =>
                {
                    var parameter = context.Database.Connection.CreateCommand().CreateParameter();
                    parameter.ParameterName = names[i];
                    parameter.Value = id;
                    return (object)parameter;
                }).ToArray();
                removed += context.Database.ExecuteSqlCommand(sql, parameters);
            }
            return removed;
        }

        /// <summary>
        /// True when the exception is, or holds, a SqlException worth retrying: the database that
        /// can't be opened yet (it is starting, or moving on Azure).
        /// </summary>
        public static bool IsOrContainsSqlExceptionAndSpecificErrorNumber(this Exception ex)
        {
            return ex.IsOrContainsSqlExceptionAndSpecificErrorNumber(ErrorNumber.NonExistingOrUnaccessibleDatabase);
        }
    }
}
