using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	/// <summary>
	/// Holds a SHA-256 hash of the password instead of the password itself. Equality compares the
	/// username and all 32 hash bytes.
	/// </summary>
	public class LoginCacheKey
	{
		private string username;
		private byte[] passwordHash; // ex implementation : if we use one (username,password) over 10 000 characters, we will stock only one "(username, short hash*)" key and pay over the life of the app 10 000 strings of the key maximum
		// * remark interest is that matching algo is O(1)

		public LoginCacheKey(string username, string password)
		{
			this.username = username;
			this.passwordHash = Hash(password);
		}

		public static byte[] Hash(string s)
		{
			// Uses UTF-16 bytes of the password; a null password throws.
			byte[] buff = System.Text.Encoding.Unicode.GetBytes(s);

			using (var sha = System.Security.Cryptography.SHA256.Create())
			{
				return sha.ComputeHash(buff);
			}
		}

		public class EqualityComparer : IEqualityComparer<LoginCacheKey>
		{
			#region IEqualityComparer<HttpAuthHA1Key> Members

			public bool Equals(LoginCacheKey x, LoginCacheKey y)
			{
				if (Object.ReferenceEquals(x, y))
					return true;

				if (x == null || y == null)
					return false;

				return x.username == y.username
					&& x.passwordHash.SequenceEqual(y.passwordHash);
			}

			public int GetHashCode(LoginCacheKey obj)
			{
				// Mixes only the first 4 of the 32 hash bytes into the hash code; Equals still
				// compares all of them.
				var b = BitConverter.ToInt32(obj.passwordHash, 0);

				return obj.username.GetHashCode()
					^ b;
			}
			#endregion
		}
	}
	
}
