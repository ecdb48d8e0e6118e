using System.Security;
using System.Security.Cryptography;
using System.Text;
using ZalviRo.Core.Strings;

namespace ZalviRo.OAuth2.Common.Strings
{
	public static class Extensions
	{
		/// <summary>
		/// SHA-512 of the UTF-8 bytes of the string: how tokens are stored and looked up, never in
		/// clear.
		/// </summary>
		public static byte[] ToSHA512Bytes(this string s)
		{
			var bytes = Encoding.UTF8.GetBytes(s);
			try
			{
				using (var sha = SHA512.Create())
				{
					return sha.ComputeHash(bytes);
				}
			}
			finally
			{
				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = 0;
			}
		}

		public static byte[] ToSHA512Bytes(this SecureString s)
		{
			string clearText = s.ToNonSecureString();
			try
			{
				return clearText.ToSHA512Bytes();
			}
			finally
			{
				clearText.Wipe();
			}
		}
	}
}
