using System;
using System.Security.Cryptography;

namespace ZalviRo.OAuth2.Common
{
	/// <summary>
	/// Random codes of the authorization server (authorization codes, tokens, client ids and
	/// secrets), made from a cryptographic random generator, URL-safe.
	/// </summary>
	public static class CodesGenerator
	{
		private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();

		private static string Generate(int byteCount)
		{
			var bytes = new byte[byteCount];
			lock (_random)
			{
				_random.GetBytes(bytes);
			}
			return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public static string GenerateAuthorizationCode()
		{
			return Generate(32);
		}

		public static string GenerateAccessToken()
		{
			return Generate(48);
		}

		public static string GenerateRefreshToken()
		{
			return Generate(48);
		}

		/// <summary>
		/// Client id of a client registered in the CnDBAI OAuth2 tables.
		/// </summary>
		public static string GenerateClientIDForBAIOAuth2()
		{
			return Guid.NewGuid().ToString("N");
		}

		public static string GenerateClientSecretForBAIOAuth2()
		{
			return Generate(32);
		}
	}
}
