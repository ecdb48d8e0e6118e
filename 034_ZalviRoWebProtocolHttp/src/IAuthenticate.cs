using System;

namespace ZalviRo.Web.Protocol.Http {
	/// <summary>
	/// One authentication scheme (Basic or Digest) as CustomAuthentication drives it: check the
	/// Authorization header, then give the user name found in it.
	/// </summary>
	public interface IAuthenticate : IDisposable {
		string UserName { get; }
		string Password { get; }
		bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword);
	}
}
