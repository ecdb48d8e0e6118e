/*
 * Finds an exception of a given type in an inner-exception chain, with a shortcut that pulls the
 * SqlException out of an Entity Framework update error.
 */
using System;

namespace ZalviRo.TabularData.OrmCache
{
    public static class Extensions
    {
        public static T FindExceptionOfType<T>(this Exception ex)
        where T : Exception
        {
            T exception = null;

            // Checks ex itself first, then each InnerException in turn, and stops at the first
            // match or at the end of the chain. For example, a DbUpdateException wrapping an
            // exception that wraps a SqlException returns that SqlException on the third check,
            // and a chain with none returns null.
            do
            {
                exception = ex as T;
                ex = ex.InnerException;
            }
            while (exception == null && ex != null);

            return exception;
        }

        public static System.Data.SqlClient.SqlException GetSqlException(this System.Data.Entity.Infrastructure.DbUpdateException ex)
        {
            return ex.FindExceptionOfType<System.Data.SqlClient.SqlException>();
        }
    }
}
