/*
 * Hands out connections by mi, optionally bypassing the cache once. The generic form adds a
 * switchable ConnectionCache, and its new() constraint lets a provider construct TConnection
 * itself.
 */
using System;
using ZalviRo.M3.MI.Client.Caching;

namespace ZalviRo.M3.MI.Client
{
  public interface IConnectionProvider : IDisposable
  {
    PendingTransactionCheckMode PendingTransactionCheckMode { get; set; }
    IConnection GetConnection(string mi, bool dontUseCacheThisTime = false);
    IReadOnlyConnectionParameters ConnectionParameters { get; }
  }

  public interface IConnectionProvider<TConnection> :
    IConnectionProvider, IDisposable
    where TConnection : IConnection, ICacheableConnection, new()
  {
    bool EnableCache { get; set; }
    ConnectionCache<TConnection> Cache { get; }
  }
}
