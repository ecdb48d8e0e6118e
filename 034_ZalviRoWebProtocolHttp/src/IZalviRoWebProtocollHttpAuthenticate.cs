/*
 * COM contract that authenticates an auth header within a context, optionally through a password
 * provider, and offers UserName and Password read-only.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	[ComVisible(true)]
	[Guid("3D8EC0D5-6843-45fe-A279-CDB65101A247")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IZalviRoWebProtocollHttpAuthenticate {
		string UserName { get; }
		string Password { get; }

		bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword);
	}
}
