using System;

namespace ZalviRo.OAuth2.Common.Messages.Requests
{
	/// <summary>
	/// Parameters of a request to the authorization endpoint, named as on the wire.
	/// </summary>
	public class AuthorizeRequest
	{
		public string client_id { get; set; }
		public string access_type { get; set; }
		public string redirect_uri { get; set; }
		public string scope { get; set; }
		public string response_type { get; set; }
		public string prompt { get; set; }
		public string approval_prompt { get; set; }
		public string state { get; set; }
		public string hint { get; set; }
		public string min_alv { get; set; }
		public string code_challenge { get; set; }
		public string code_challenge_method { get; set; }

		/// <summary>
		/// A native application gets the code out of band or on its own URI scheme (not http/https).
		/// </summary>
		public bool IsNativeAppRedirectUri()
		{
			if (string.IsNullOrWhiteSpace(redirect_uri))
				return false;
			if (redirect_uri.StartsWith(OAuth2AuthorizationRequestData.OutOfBandRedirectUri, StringComparison.OrdinalIgnoreCase))
				return true;
			Uri uri;
			return Uri.TryCreate(redirect_uri, UriKind.Absolute, out uri) && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps;
		}
	}
}
