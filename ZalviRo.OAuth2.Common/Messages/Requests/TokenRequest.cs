namespace ZalviRo.OAuth2.Common.Messages.Requests
{
	/// <summary>
	/// Parameters of a request to the token endpoint, named as on the wire.
	/// </summary>
	public class TokenRequest
	{
		public string client_id { get; set; }
		public string grant_type { get; set; }
	}
}
