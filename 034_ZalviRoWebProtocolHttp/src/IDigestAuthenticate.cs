/*
 * COM-visible digest authenticator that joins both authenticate contracts, with a settable
 * AuthRequired switch and a read-only HA1.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	[ComVisible(true)]
	[Guid("6884C236-8F91-422a-BDEF-97CD29616DFB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IDigestAuthenticate : IAuthenticate, IZalviRoWebProtocollHttpAuthenticate {
		bool AuthRequired { get; set; }
		string HA1 { get; }
	}
}
