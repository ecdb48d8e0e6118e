/*
 * Supplies connections of the data-reader-capable Connection type, passing every constructor's
 * arguments unchanged to the generic caching provider base. GetConnection narrows the base result
 * to the data IConnection, and the explicit interface members forward the cache switch and cache
 * instance to the base.
 */
using ZalviRo.M3.MI.Client.Caching;
using System.Security;

namespace ZalviRo.M3.MI.Client.Data {
	public interface IConnectionProvider:ZalviRo.M3.MI.Client.IConnectionProvider,ZalviRo.M3.MI.Client.IConnectionProvider<Connection> {
		new IConnection GetConnection(string mi,bool dontUseCacheThisTime=false);
	}

	public class ConnectionProvider:ConnectionProvider<Connection>,IConnectionProvider,ZalviRo.M3.MI.Client.IConnectionProvider<Connection> {
		public ConnectionProvider(IConnectionParametersProvider connectionParametersProvider,ConnectionCache<Connection> cache=null)
			:base(connectionParametersProvider,cache) {
		}

		public ConnectionProvider(IConnectionParameters parameters,ConnectionCache<Connection> cache=null)
			:base(parameters,cache) {
		}

		public ConnectionProvider(string host,int port,string user,SecureString password,string key="ENCRYPTION_KEY",ConnectionCache<Connection> cache=null)
			:base(host,port,user,password,key,cache) {
		}

		public ConnectionProvider(string host,int port,string user,string password,string key="ENCRYPTION_KEY",bool wipePassword=true,ConnectionCache<Connection> cache=null)
			:base(host,port,user,password,key,wipePassword,cache) {
		}

		/// <summary>
		/// The as-cast gives null, not an exception, when the base result does not implement this
		/// IConnection.
		/// </summary>
		new public IConnection GetConnection(string mi,bool dontUseCacheThisTime=false) {
			return base.GetConnection(mi,dontUseCacheThisTime) as IConnection;
		}

		/// <summary>
		/// Explicit implementations let callers typed as the generic interface reach the base cache
		/// settings.
		/// </summary>
		bool ZalviRo.M3.MI.Client.IConnectionProvider<Connection>.EnableCache {
			get { return base.EnableCache; }
			set { base.EnableCache=value; }
		}
		
		ConnectionCache<Connection> ZalviRo.M3.MI.Client.IConnectionProvider<Connection>.Cache {
			get { return base.Cache; }
		}
	}
}
