/*
 * Builds a digest response from the context and raw auth header, using a pluggable HA1 calculator.
 */
namespace ZalviRo.Web.Protocol.Http {
	public interface ICalculateDigestResponse { // generate response
		ICalculateDigestHA1 CalculateDigestHA1 { get; set; }
		string CalculateResponse(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword);
		string HA1 { get; }
	}
}
