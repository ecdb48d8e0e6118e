/*
 * Issues, records and checks digest nonces, with an expiry set in minutes.
 */
using System.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http {
	public interface IValidateDigestNonce {
		int TimeoutInMinutes { get; set; }
		bool IsValidNonce(IDictionary<string, string> valsInAuthHeader);
		void Add(string nonce);
		string GenerateNonce();
	}
}
