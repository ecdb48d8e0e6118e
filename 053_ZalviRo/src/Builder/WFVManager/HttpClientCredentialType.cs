/*
 * Enumerates four HTTP credential kinds; None is zero, the default value.
 */
namespace ZalviRo.Builder.WFVManager {
	public enum HttpClientCredentialType {
        None, Basic, Digest, Windows
    }
}
