/*
 * Declares a disposable contract for supplying both a database connection and a DDIXLib IDdi
 * connection, along with schema lookups, connection checks, detaching and closing. Each optional
 * string parameter whose name starts with "why" holds a reason for the call and defaults to null,
 * so callers may leave it out.
 */
using System;
using System.Data;
using DDIXLib;
using ZalviRo.Data.Ddi.SqlServer;

namespace ZalviRo.Data.Ddi.SqlServer
{
    public interface IDbConnectionProvider : IDisposable
    {
        string GetStagingDatabase();
        IDbConnection GetConnection(string whyItWillBeUsed = null);
        string GetUserDefaultSchema(string database = "", string whyItWillBeUsed = null);
        string GetOrCreateUserSchema(string user, string database = "", string whyItWillBeUsed = null);
        DDIXLib.IDdi GetDdiConnection();
        void EnsureConnected(bool pingDdiToo = false, string whyItWillBeUsed = null);
        IDbConnection DetachConnection(string whyItIsDetached = null);

        string GetSqlServerServerName();

        string ApplicationName { get; set; } // used by connection class for connecting to the database

        void CloseConnection();
        void CloseDdiConnection();
    }
}
