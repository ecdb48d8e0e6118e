/*
 * Entity Framework command interceptor that writes the SQL text of each reader, non-query and
 * scalar command to the console just before it runs, followed by a blank line. Output happens only
 * while DoLog is true; the after-execution hooks do nothing.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Runtime.Remoting.Messaging;

namespace ZalviRo.OAuth2.Dal
{
    public class Interceptor : IDbCommandInterceptor
    {
        /// <summary>
        /// Defaults to false, so nothing is printed until a caller turns it on.
        /// </summary>
        public bool DoLog { get; set; }

        private void Log(DbCommand command)
        {
            if (!DoLog)
            {
                return;
            }

            Console.WriteLine(command.CommandText);
            Console.WriteLine();
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Log(command);
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Log(command);
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        { }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        { }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Log(command);
        }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        { }
    }
}
