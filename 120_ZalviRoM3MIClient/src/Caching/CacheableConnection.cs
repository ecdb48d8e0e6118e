/*
 * Extends Connection so that releasing a cached connection keeps it open. While Cached is true and
 * no finalizer is running, Dispose only clears InUse, moves ExpirationTime forward by TTLInMinutes
 * and detaches every handler subscribed through this class. When Cached is false, or when called
 * from the finalizer, Dispose also disposes the base connection and marks this object disposed.
 * InUse and Cached are set from outside, by ConnectionCache and ConnectionCacheValue.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.M3.MI.Client.Caching
{
  public class CacheableConnection : Connection, ICacheableConnection
  {
    bool _disposed = false;

    private static int _defaultTTLInMinutes = 10;
    /// <summary>
    /// Only the parameterless constructor reads this, so a change applies to connections built
    /// afterwards; existing ones keep their TTLInMinutes.
    /// </summary>
    public static int DefaultTTLInMinutes { get { return _defaultTTLInMinutes; } set { _defaultTTLInMinutes = value; } }

    public int TTLInMinutes { get; set; }

    /// <summary>
    /// Satisfies the new() constraint on IConnectionProvider&lt;TConnection&gt; and takes the
    /// current static default.
    /// </summary>
    public CacheableConnection()
      : this(_defaultTTLInMinutes)
    {
    }

    /// <summary>
    /// Each list mirrors the handlers combined into the matching base delegate field, so Dispose
    /// can subtract exactly those. A handler added twice is listed twice.
    /// </summary>
    List<ConnectionEstablishedHandler> _connectionEstablishedHandlers = new List<ConnectionEstablishedHandler>();
    List<ConnectionClosedHandler> _connectionClosedHandlers = new List<ConnectionClosedHandler>();
    List<ConnectionBusyExceptionHandler> _connectionBusyExceptionHandlers = new List<ConnectionBusyExceptionHandler>();

    public CacheableConnection(int ttlInMinutes)
    {
      this.TTLInMinutes = ttlInMinutes;
      // The clock starts at construction, and each Dispose that releases the connection resets it.
      ExpirationTime = System.DateTime.Now.AddMinutes(ttlInMinutes);
    }

    /// <summary>
    /// Passes false, which Dispose(bool) treats as finalization, so the base is disposed even when
    /// cached.
    /// </summary>
    ~CacheableConnection()
    {
      Dispose(false);
    }

    public override event ConnectionEstablishedHandler OnConnectionEstablished
    {
      add
      {
        _onConnectionEstablished += value;
        _connectionEstablishedHandlers.Add(value);
      }
      remove
      {
        _onConnectionEstablished -= value;
        _connectionEstablishedHandlers.Remove(value);
      }
    }

    public override event ConnectionClosedHandler OnConnectionClosed
    {
      add
      {
        _onConnectionClosed += value;
        _connectionClosedHandlers.Add(value);
      }
      remove
      {
        _onConnectionClosed -= value;
        _connectionClosedHandlers.Remove(value);
      }
    }

    public override event ConnectionBusyExceptionHandler OnConnectionBusyException
    {
      add
      {
        _onConnectionBusyException += value;
        _connectionBusyExceptionHandlers.Add(value);
      }
      remove
      {
        _onConnectionBusyException -= value;
        _connectionBusyExceptionHandlers.Remove(value);
      }
    }

    public override string ToString()
    {
      return base.ToString() + ", Cached=" + this.Cached.ToString();
    }

    public bool InUse { get; set; }

    public bool Cached { get; set; }
    
    public System.DateTime ExpirationTime { get; set; }

   public override void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Example: with TTLInMinutes 10, a Dispose at time T sets ExpirationTime to T plus 10 minutes,
    /// and ConnectionCache.RemoveOld later orders entries by that value.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      bool destructor = (!disposing);

      InUse = false;
      // Exceptions from the base Dispose are swallowed so that the bookkeeping below still runs.
      if (!Cached || destructor)
      {
        try
        {
          base.Dispose(disposing);
        }
        catch (Exception)
        {
        }
      }

      // _disposed stays false while the connection is cached, so every release back to the cache
      // refreshes the TTL and detaches handlers. Otherwise only the first Dispose does so.
      if (!_disposed)
      {
        _disposed = !Cached || destructor;

        // Update time to live
        ExpirationTime = System.DateTime.Now.AddMinutes(TTLInMinutes);

        // Remove event handling
        foreach (var handler in _connectionEstablishedHandlers)
        {
          _onConnectionEstablished -= handler;
        }
        _connectionEstablishedHandlers.Clear();

        foreach (var handler in _connectionClosedHandlers)
        {
          _onConnectionClosed -= handler;
        }
        _connectionClosedHandlers.Clear();

        foreach (var handler in _connectionBusyExceptionHandlers)
        {
          _onConnectionBusyException -= handler;
        }
        _connectionBusyExceptionHandlers.Clear();
      }
    }
  }
}
