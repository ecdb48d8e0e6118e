/*
 * Contract for a source the cache loads: reader, time-to-live in minutes, scope, and per-user
 * identifier and text, scope defaulting null.
 */
using System.Data;

namespace ZalviRo.TabularData.OrmCache
{
    public interface IOrmCacheHelper
    {
        string SourcePath { get; }
        IDataReader GetDataReader();
        int TTLInMinutes { get; }
        Scope Scope { get; }
        byte[] GetUniqueIdentifier(string user, Scope? scope=null);
        string ToString(string user, Scope? scope=null);
    }
}
