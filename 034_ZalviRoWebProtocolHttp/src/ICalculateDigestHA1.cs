/*
 * COM dual interface for a digest HA1 calculator. GetHA1 takes the context, user, realm and
 * charset, and a settable PasswordProvider sits beside a read-only HA1.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	[ComVisible(true)]
	[Guid("9F40328F-AF19-469e-910A-1BEB67C393AF")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICalculateDigestHA1 { // generate HA1
		IProvidePassword PasswordProvider { get; set; }
		string GetHA1(IContextProps iContextProps, string username, string realm, string charset);
		string HA1 { get; }
	}
}
