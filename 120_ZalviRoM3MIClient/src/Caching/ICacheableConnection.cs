using System;

namespace ZalviRo.M3.MI.Client.Caching
{
  /// <summary>
  /// Connection that can be cached/
  /// </summary>
  public interface ICacheableConnection : IConnection
  {
    /// <summary>
    /// Set by ConnectionCache lookup when it hands the connection out.
    /// </summary>
    bool InUse { get; set; }

    bool Cached { get; set; }

    DateTime ExpirationTime { get; set; }
  }
}
