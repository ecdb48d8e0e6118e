using System;
using System.Runtime.InteropServices;

namespace D7DCCSXLib
{
    /// <summary>
    /// The connection-cache server's coclass interface as ToExecSqlFormat uses it: a connection of
    /// the cache (timeout in ms, configuration name, user, password) to run SQL through.
    /// </summary>
    public interface D7ConnectionCacheServerSX
    {
        IDdi GetConnection(int timeout, string ConfigurationName, string User, string Password);
    }
}
