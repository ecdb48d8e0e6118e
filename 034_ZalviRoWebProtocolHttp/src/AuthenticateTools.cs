/*
 * Password comparison and MD5 hex-digest helpers used by the Basic and Digest authentication code.
 * The CheckUserPassword overloads get the stored password from an IProvidePassword and compare it
 * with the supplied one through fixedTimeEquals. The PerformMD5 overloads all lead to the
 * six-argument string version. That version fills a composite format with the username and
 * password, picks a byte encoding from the hash flag, hashes the bytes and returns lowercase hex.
 * Overloads that take an IProvidePassword first resolve the password, then follow the same path.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.Security;
using System.Security.Cryptography;

namespace ZalviRo.Web.Protocol.Http
{
	public class AuthenticateTools : IAuthenticateTools
	{
		public bool CheckUserPassword(string username, string password)
		{
			return CheckUserPassword(username, password, 0, null);
		}

		public bool CheckUserPassword(string username, string password, int flags, object extra)
		{
			throw new NotImplementedException();
		}

		public bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword)
		{
			return CheckUserPassword(username, password, iProvidePassword, 0, null);
		}

		public bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword, int flags, object extra)
		{
			try
			{
				// Passes flags and extra through to the provider before comparing, so any
				// exception from GetPassword reaches the caller unchanged.
				return fixedTimeEquals(iProvidePassword.GetPassword(username, flags, extra), password);
			}
			finally
			{
				#region clean up
				#endregion
			}
		}

		public bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword, int flags, object extra, int iProvidePasswordFlags, object iProvidePasswordExtra)
		{
			return fixedTimeEquals(iProvidePassword.GetPassword(username, iProvidePasswordFlags, iProvidePasswordExtra), password);
		}

		public string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags)
		{
			return PerformMD5(s, hashFlags, 0, null);
		}

		public string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra)
		{
			// Uses the format "{0}" with an empty password, so the hashed text is exactly s. For
			// example, s = "GET:/a" hashes those six characters, and braces inside s are never
			// read as format items.
			return PerformMD5("{0}", s, string.Empty, hashFlags, flags, extra);
		}

		public string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags)
		{
			return PerformMD5(format, username, password, hashFlags, 0, null);
		}

		public string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra)
		{
			// The username fills {0} and the password fills {1}. For example, format
			// "{0}:realm:{1}" with user "u" and password "p" gives "u:realm:p".
			string s = string.Format(format, username, password);
			string md5=null;

			try
			{
				// The flag decides how the text becomes bytes, which changes the digest for
				// non-ASCII characters. Default uses UTF-16 little-endian, ISO_8859_1 uses one
				// byte per character, UTF_8 goes through the FormsAuthentication helper, and ASCII
				// turns characters above 127 into '?'.
				switch (hashFlags)
				{
					case AuthenticateToolsHashFlagsEnum.Default:
						md5 = doMD5UNICODE(s);
						break;
					case AuthenticateToolsHashFlagsEnum.ISO_8859_1:
						md5 = doMD5ISO8859_1(s);
						break;
					case AuthenticateToolsHashFlagsEnum.UTF_8:
						md5 = doMD5(s);
						break;
					case AuthenticateToolsHashFlagsEnum.ASCII:
						md5 = doMD5ASCII(s);
						break;
					default:
						throw new AuthenticateException("unsupported hashFlag [" + hashFlags.ToString() + "]", AuthenticateExceptionEnum.InvalidHashFlagForMD5);
				}
				return md5;
			}
			finally
			{
				// Drops the local reference to the formatted text once the hash has been taken or
				// the exception thrown; .NET strings are immutable, so the string object itself is
				// not changed.
				s = string.Empty;
			}
		}

		public string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags)
		{
			return PerformMD5(format, username, iProvidePassword, hashFlags, 0, null);
		}

		public string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra)
		{
			return PerformMD5(format, username, iProvidePassword, hashFlags, flags, extra, 0, null);
		}

		public string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra, int iProvidePassordFlags, object iProvidePassordExtra)
		{
			// Resolves the password with the provider-specific flags and extra, then hashes it
			// through the string-password overload.
			return PerformMD5(format, username, iProvidePassword.GetPassword(username, iProvidePassordFlags, iProvidePassordExtra), hashFlags, flags, extra);
		}

		/// <summary>
		/// Compares two strings by OR-ing the XOR of the lengths and of every character pair into
		/// one value, instead of returning at the first mismatch. A shorter b has its missing
		/// positions compared against 0. Two nulls are equal; exactly one null is unequal.
		/// </summary>
		private static bool fixedTimeEquals(string a, string b)
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			int diff = a.Length ^ b.Length;
			for (int i = 0; i < a.Length; i++)
			{
				diff |= a[i] ^ (i < b.Length ? b[i] : 0);
			}
			return diff == 0;
		}

		private string doMD5(string p)
		{
			// The framework helper returns uppercase hex, so the result is lowercased to match the
			// output of byteToHexString.
			return FormsAuthentication.HashPasswordForStoringInConfigFile(p, "MD5").ToLower();
		}

		#region MD5
		private string byteToHexString(byte[] hash)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// "x2" writes two lowercase hex digits per byte, with a leading zero where needed.
				// Byte 10 becomes "0a", and a 16-byte MD5 hash becomes 32 characters.
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}

		private string doMD5ISO8859_1(string s)
		{
			// Characters outside ISO-8859-1 are replaced by the encoder's fallback character
			// before hashing.
			byte[] plainText = Encoding.GetEncoding("ISO-8859-1").GetBytes(s);
			byte[] hash = MD5.Create().ComputeHash(plainText);
			return byteToHexString(hash);
		}

		private string doMD5UNICODE(string s)
		{
			byte[] plainText = Encoding.Unicode.GetBytes(s);
			byte[] hash = MD5.Create().ComputeHash(plainText);
			return byteToHexString(hash);
		}

		private string doMD5ASCII(string s)
		{
			byte[] plainText = Encoding.ASCII.GetBytes(s);
			byte[] hash = MD5.Create().ComputeHash(plainText);
			return byteToHexString(hash);
		}
		#endregion

	}
}
