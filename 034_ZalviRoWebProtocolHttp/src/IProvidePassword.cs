/*
 * COM-visible password lookup by user name, with caller-defined flags and extra data.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	[ComVisible(true)]
	[Guid("090DF23E-34B9-4658-835B-8C027938E152")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IProvidePassword {
		string GetPassword(string user, int flags, object extra);
	}
}
