/*
 * Wraps one connection as a cache entry. It listens to its cache's add and remove events and
 * mirrors membership into Connection.Cached, which decides whether the connection's Dispose really
 * closes it. HasExpired tells the cache when to drop the entry, and Dispose detaches the entry
 * from the cache and disposes the connection.
 */
using System;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.M3.MI.Client.Caching
{
  public class ConnectionCacheValue<TConnection> : ICacheExpiration
    where TConnection : IConnection, ICacheableConnection
  {
    public TConnection Connection { get; private set; }

    bool _disposed = false;

    ICache<IConnectionParameters, ConnectionCacheValue<TConnection>> _cache;

    public ConnectionCacheValue(ICache<IConnectionParameters, ConnectionCacheValue<TConnection>> cache, TConnection connection)
    {
      cache.OnValueAdded += cache_OnValueAdded;
      cache.OnValueRemoved += cache_OnValueRemoved;
      _cache = cache;
      this.Connection = connection;
    }

    ~ConnectionCacheValue()
    {
      Dispose();
    }

    private void cache_OnValueRemoved(object sender, ICacheEventArgs<IConnectionParameters, ConnectionCacheValue<TConnection>> args)
    {
      // The cache raises these events for every entry, so each handler acts only on its own value.
      if (args.Value == this)
      {
        TConnection connection = args.Value.Connection;
        connection.Cached = false;
        Unsubscribe();
      }
    }

    private void Unsubscribe()
    {
      // Clearing the field first means that a second call, from removal or from Dispose, does
      // nothing.
      var cache = _cache;
      _cache = null;
      if (cache != null)
      {
        cache.OnValueAdded -= cache_OnValueAdded;
        cache.OnValueRemoved -= cache_OnValueRemoved;
      }
    }

    private void cache_OnValueAdded(object sender, ICacheEventArgs<IConnectionParameters, ConnectionCacheValue<TConnection>> args)
    {
      if (args.Value == this)
      {
        TConnection connection = args.Value.Connection;
        connection.Cached = true;
      }
    }

    public bool HasExpired()
    {
      // A connection in use never expires. One past ExpirationTime is disconnected and expires,
      // and one already disconnected expires. Otherwise it is pinged and kept. Any exception,
      // including one from Ping, counts as expired.
      try
      {
        if ((this.Connection as CacheableConnection).InUse)
          return false;

        if (DateTime.Now > Connection.ExpirationTime)
        {
          Connection.Disconnect();
          return true;
        }

        if (!Connection.Connected)
          return true;

        Connection.Ping();
        return false;
      }
      catch (Exception)
      {
        return true;
      }
    }

    public virtual void Dispose()
    {
      // The flag makes repeat calls, such as from the finalizer after an explicit Dispose, do
      // nothing.
      if (!_disposed)
      {
        _disposed = true;

        Unsubscribe();

        if (Connection != null)
        {
          try
          {
            Connection.Dispose();
          }
          catch (Exception)
          {
            Connection = default(TConnection);
          }
        }
      }
    }
  }
}
