/*
 * Text encodings for MD5 hashing; Default equals Unicode, and custom values begin at FirstCustom.
 */
namespace ZalviRo.Web.Protocol.Http {
	public enum AuthenticateToolsHashFlagsEnum {
		Default = Unicode,
		Unicode = 0,
		ISO_8859_1,
		UTF_8,
		ASCII,
		FirstCustom = 0x2710,
	}
}
