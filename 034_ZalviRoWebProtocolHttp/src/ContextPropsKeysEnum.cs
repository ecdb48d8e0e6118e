using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http {
	// the one below is used for IContextProps.GetProp
	// it can be extended by declaring new keys using FirstCustom, adding the the list

	// do NOT use these enum id 0 - x
	[ComVisible(true)]
	[Guid("5F07B8E9-358D-4d67-B7CA-7BE70A2F5866")]
	public enum ContextPropsKeysEnum {
		/// <summary>
		/// Standard keys start at 1, so 0 is never a standard key.
		/// </summary>
		Browser = 1,
		HttpMethod,
		FirstCustom = 0x2710,
	}
}
