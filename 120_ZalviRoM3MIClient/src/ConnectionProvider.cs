/*
 * Hands out connections to a named MI program, built from parameters supplied by a provider and
 * reused through a ConnectionCache when caching is on. GetConnection clones the shared parameters,
 * sets the program, and asks the cache. On a miss or an expired entry it creates a TConnection
 * with this provider's PendingTransactionCheckMode and connects it. The new connection is then
 * either stored in the cache or marked in use directly. Disposing the provider disposes the cache.
 */
using ZalviRo.Core.Strings;
using ZalviRo.M3.MI.Client.Caching;
using System;
using System.Security;

namespace ZalviRo.M3.MI.Client
{
    public class ConnectionProvider<TConnection> : IConnectionProvider, IDisposable
        where TConnection : IConnection, ICacheableConnection, new()
    {
        private IConnectionParametersProvider _connectionParametersProvider;

        /// <summary>
        /// Every public constructor runs this first: caching enabled, SkipAndThrow mode, and a
        /// private cache when none is passed.
        /// </summary>
        private ConnectionProvider(ConnectionCache<TConnection> cache = null)
        {
            PendingTransactionCheckMode = PendingTransactionCheckMode.SkipAndThrow;
            EnableCache = true;
            if (cache == null)
                cache = new ConnectionCache<TConnection>();
            Cache = cache;
        }

        public ConnectionProvider(IConnectionParametersProvider connectionParametersProvider, ConnectionCache<TConnection> cache = null) :
            this(cache)
        {
            _connectionParametersProvider = connectionParametersProvider;
        }

        public ConnectionProvider(IConnectionParameters parameters, ConnectionCache<TConnection> cache = null) :
            this(cache)
        {
            _connectionParametersProvider = new ConnectionParametersProvider(parameters);
        }

        public ConnectionProvider(string host, int port, string user, SecureString password,
            string key = "735AAA", ConnectionCache<TConnection> cache = null) :
            this(cache)
        {
            var parameters = new ConnectionParameters
            {
                Host = host,
                Port = port,
                Key = key,
                User = user,
                Password = password
            };
            _connectionParametersProvider = new ConnectionParametersProvider(parameters);
        }

        /// <summary>
        /// The plain password is wiped in finally when wipePassword is true, even if converting or
        /// building the parameters throws.
        /// </summary>
        public ConnectionProvider(string host, int port, string user, string password,
            string key = "735AAA", bool wipePassword = true, ConnectionCache<TConnection> cache = null) :
            this(cache)
        {
            try
            {
                var parameters = new ConnectionParameters
                {
                    Host = host,
                    Port = port,
                    Key = key,
                    User = user,
                    Password = password.ToSecureString(false)
                };
                _connectionParametersProvider = new ConnectionParametersProvider(parameters);
            }
            finally
            {
                if(wipePassword)
                    password.Wipe();
            }
        }

        private PendingTransactionCheckMode _pendingTransactionCheckMode;
        public PendingTransactionCheckMode PendingTransactionCheckMode
        {
            get
            {
                return _pendingTransactionCheckMode;
            }
            set
            {
                _pendingTransactionCheckMode = value;
            }
        }
        /// <summary>
        /// Cloning keeps the per-call program name out of the shared parameters. An expired entry
        /// forces a fresh connection that is not cached this time. The check mode is copied only at
        /// creation, so later changes to this provider leave existing connections alone. If Connect
        /// throws, nothing is cached and the exception propagates. The cast in the uncached branch
        /// requires TConnection to derive from CacheableConnection.
        /// </summary>
        public virtual IConnection GetConnection(string mi, bool dontUseCacheThisTime = false)
        {
            var useCache = EnableCache && !dontUseCacheThisTime;
            TConnection connection = default(TConnection);
            var parameters = (IConnectionParameters)_connectionParametersProvider.GetConnectionParameters().Clone();
            parameters.Mi = mi;

            if (useCache)
            {
                bool wasExpired;
                connection = Cache.LookupConnection(parameters, out wasExpired);
                if (wasExpired)
                    useCache = false; //once expired, we should get a new connection this time through...
            }

            if (connection == null)
            {
                connection = new TConnection
                {
                    PendingTransactionCheckMode = PendingTransactionCheckMode
                };

                connection.Connect(parameters);

                if (useCache)
                {
                    Cache.Set(parameters, new ConnectionCacheValue<TConnection>(Cache, connection));
                }
                else
                {
                    //only when the connection will not be cached do we have to explicitly set this to InUse
                    //ConnectionCache will set this for us otherwise...
                    ((CacheableConnection)(object)connection).InUse = true;
                }

            }
            return connection;
        }

        /// <summary>
        /// Returns the provider's current object, not a clone, so it carries no program set by
        /// GetConnection.
        /// </summary>
        public IReadOnlyConnectionParameters ConnectionParameters { get { return _connectionParametersProvider.GetConnectionParameters(); } }

        public bool EnableCache { get; set; }

        public ConnectionCache<TConnection> Cache { get; private set; }

        private bool _disposed;
        /// <summary>
        /// Runs once; the catch only rethrows, so cache disposal errors still reach the caller.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                if (Cache != null)
                {
                    try { Cache.Dispose(); }
                    catch (Exception) { throw; }
                }
            }
        }
    }
}
