using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using ZalviRo.Core.Strings;

namespace ZalviRo.Security.Cryptography.Strings
{
	public static class Extensions
	{
		/// <summary>
		/// Hash of the UTF-8 bytes of the secure string, in Base64; with toHexa, the hash is first
		/// written as lower-case hexadecimal text and that text is what is Base64-encoded.
		/// </summary>
		public static string ToHashedBase64String(this SecureString s, HashAlgorithm hashAlgorithm, bool toHexa = false)
		{
			string clearText = s.ToNonSecureString();
			byte[] bytes = Encoding.UTF8.GetBytes(clearText);
			try
			{
				var hash = hashAlgorithm.ComputeHash(bytes);
				if (toHexa)
				{
					hash = Encoding.ASCII.GetBytes(string.Concat(hash.Select(b => b.ToString("x2"))));
				}
				return Convert.ToBase64String(hash);
			}
			finally
			{
				clearText.Wipe();
				Array.Clear(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// SHA-1 of the UTF-8 bytes, as 40 lower-case hex digits (short fixed-length keys, e.g. the
		/// token stores' mutex names).
		/// </summary>
		public static string ToSHA1String(this string s)
		{
			return string.Concat(s.ToSHA1Bytes().Select(b => b.ToString("x2")));
		}

		/// <summary>
		/// SHA-1 of the bytes in the encoding given, UTF-8 when null (20 bytes).
		/// </summary>
		public static byte[] ToSHA1Bytes(this string s, Encoding encoding = null)
		{
			using (var sha1 = SHA1.Create())
			{
				return sha1.ComputeHash((encoding ?? Encoding.UTF8).GetBytes(s));
			}
		}
	}
}
