/*
 * Caches connections keyed by IConnectionParameters under ConnectionParameters.EqualityComparer
 * and lends each one to a single caller at a time. Set marks a connection in use, LookupConnection
 * hands out a cached one only when it is free, and the connection's own Dispose frees it again.
 * RemoveOld caps the count by forcing the surplus to expire.
 */
using System;
using System.Linq;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.M3.MI.Client.Caching
{
  public class ConnectionCache<TConnection> : Cache<IConnectionParameters, ConnectionCacheValue<TConnection>>
            where TConnection : IConnection, ICacheableConnection
  {
    public ConnectionCache()
      : base(ConnectionParameters.EqualityComparer)
    {
      MaxConnectionInCache = _defaultMaxConnectionInCache;
    }

    ~ConnectionCache()
    {
      Clear();
    }

    private static int _defaultMaxConnectionInCache = 5;
    public static int DefaultMaxConnectionInCache { get { return _defaultMaxConnectionInCache; } set { _defaultMaxConnectionInCache = value; } }

    public int MaxConnectionInCache { get; set; }

    public override void Set(IConnectionParameters key, ConnectionCacheValue<TConnection> value)
    {
      // The connection is stored as it is handed out, so it is in use until its Dispose.
      value.Connection.InUse = true;
      base.Set(key, value);
    }

    public override void Clear()
    {
      // The entries are copied before base.Clear so they can still be disposed after the cache is
      // emptied.
      var temp = this.ToList();
      base.Clear();
      foreach (var kvp in temp)
      {
        kvp.Value.Dispose();
      }
    }

    /// <summary>
    /// Returns default(TConnection) both when nothing matches and when the match is busy;
    /// existsButWasInUse tells these two cases apart.
    /// </summary>
    internal TConnection LookupConnection(IConnectionParameters parameters, out bool existsButWasInUse)
    {
      existsButWasInUse = false;
      var cacheValue = base.Lookup(parameters);

      if (cacheValue != null)
      {
        var connection = cacheValue.Connection as CacheableConnection;
        if (connection.InUse)
        {
          existsButWasInUse = true;
          cacheValue = null;
        }
        else
        {
          connection.InUse = true;
        }
      }

      return cacheValue == null ? default(TConnection) : cacheValue.Connection;
    }

    protected override void RemoveOld()
    {
      // Example: with a maximum of 5 and 7 entries, the 2 with the earliest ExpirationTime are
      // backdated a minute. HasExpired then reports them expired unless they are in use.
      if (Count > MaxConnectionInCache)
      {
        foreach (var cacheValue in this.ToList().OrderBy(data => data.Value.Connection.ExpirationTime).Select(data => data.Value).Take(Count - MaxConnectionInCache))
        {
          var connection = cacheValue.Connection;
          connection.ExpirationTime = DateTime.Now.AddMinutes(-1);
        }
      }
      base.RemoveOld();
    }
  }
}
