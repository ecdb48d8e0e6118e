/*
 * Extends the SQL Azure retry strategy so that additional SQL exceptions also count as retryable.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System;
    using System.Data.Entity.SqlServer;
    using System.Data.SqlClient;
    using ZalviRo.Data.SqlServer;
    using ZalviRo.EntityFramework.SqlServer;

    public class MySqlAzureExecutionStrategy : SqlAzureExecutionStrategy
    {
        protected override bool ShouldRetryOn(Exception exception)
        {
            bool result;
            // Only a top-level SqlException is passed to the extension method. When it matches,
            // the operation is retried; otherwise the base transient-error rules decide.
            if(((exception as SqlException) != null) && exception.IsOrContainsSqlExceptionAndSpecificErrorNumber())
            {
                result = true;
            }
            else
            {
                result = base.ShouldRetryOn(exception);
            }
            return result;
        }
    }
}
