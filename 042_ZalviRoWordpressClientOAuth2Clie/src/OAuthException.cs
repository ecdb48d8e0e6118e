using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client
{
	/// <summary>
	/// A failed call to the site: the HTTP or result code, and the error and its description as the
	/// site gave them.
	/// </summary>
	public class OAuthException : Exception
	{
		public OAuthException(string msg = null, OAuthExceptionEnum type = OAuthExceptionEnum.Generic)
			: base(msg ?? "The OAuth2 request failed.")
		{
			Type = type;
		}

		public OAuthExceptionEnum Type { get; set; }
		public int Code { get; set; }
		public string Error { get; set; }
		public string ErrorDescription { get; set; }

		public override string Message =>
			base.Message + (Error == null ? string.Empty : " (" + Code + " " + Error + (ErrorDescription == null ? string.Empty : ": " + ErrorDescription) + ")");
	}

	public class TokenObtainedArgs : EventArgs
	{
		public Tokens.IToken Token { get; set; }
	}

	public class TokenrefreshedArgs : EventArgs
	{
		public Tokens.IToken OldToken { get; set; }
		public Tokens.IToken Token { get; set; }
	}

	public class RequestExecutionArgs : EventArgs
	{
		public ClientRequest Request { get; set; }
		public Uri Uri { get; set; }
	}
}
