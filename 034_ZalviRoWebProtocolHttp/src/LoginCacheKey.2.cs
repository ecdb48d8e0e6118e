/*
 * Pairs a user name with a password as a cache key. The nested comparer gives two keys with the
 * same strings the same identity in hashed collections.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	public class LoginCacheKey
	{
		public class EqualityComparer : IEqualityComparer<LoginCacheKey>
		{
			public bool Equals( LoginCacheKey x, LoginCacheKey y )
			{
				// Ordinal string equality: names that differ only in letter case are different
				// keys.
				return x.Username == y.Username && x.Password == y.Password;
			}

			public int GetHashCode( LoginCacheKey x )
			{
				// Defers to the override below, so Equals and the hash both depend on the same two
				// strings.
				return x.GetHashCode();
			}
		}

		public LoginCacheKey( string username, string password )
		{
			// Both values must be non-null because GetHashCode calls GetHashCode on each of them.
			if( username == null )
				throw new Exception( "username cannot be null" );
			if( password == null )
				throw new Exception( "password cannot be null" );

			this.Username = username;
			this.Password = password;
		}

		public string Username
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

		public override int GetHashCode()
		{
			// XOR of the two hashes: a key whose user name equals its password hashes to 0, and
			// swapping the two strings gives the same hash while Equals still tells them apart.
			return Username.GetHashCode() ^ Password.GetHashCode();
		}
	}
}
