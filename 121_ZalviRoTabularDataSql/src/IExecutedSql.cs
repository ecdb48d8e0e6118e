using System;
using ZalviRo.Data.Ddi.SqlServer;

namespace ZalviRo.TabularData.Sql
{
    /// <summary>
    /// A query whose tables were exported to the staging database: gives the SQL to run there, and
    /// drops the exported tables on Dispose.
    /// </summary>
    public interface IExecutedSql : IDisposable
    {
        string GetFinalSql(IDbConnectionProvider dbConnectionProvider);
    }
}
