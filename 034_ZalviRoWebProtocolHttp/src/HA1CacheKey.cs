/*
 * Builds the dictionary key for HA1Cache entries, keeping the username, realm, charset and the
 * context properties returned by CustomContextProps.CreateIndependantCopy. Its nested comparer
 * hashes exactly the fields it tests for equality, so keys that match also share a hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	/// <summary>
	/// Equality uses username, realm, charset and only the Browser property (the HA1 depends on it) of the context
	/// props.
	/// </summary>
	public class HA1CacheKey
	{
		private string username;
		private string realm;
		private string charset;
		private IContextProps iContextProps;

		public HA1CacheKey(string username, string realm, string charset, IContextProps iContextProps)
		{
			this.username = username;
			this.realm = realm;
			this.charset = charset;
			this.iContextProps = CustomContextProps.CreateIndependantCopy(iContextProps);
		}

		public class EqualityComparer : IEqualityComparer<HA1CacheKey>
		{
			#region IEqualityComparer<HttpAuthHA1Key> Members

			public bool Equals(HA1CacheKey x, HA1CacheKey y)
			{
				if (Object.ReferenceEquals(x, y))
					return true;

				if (x == null || y == null)
					return false;

				// Browser properties are compared through ToString, so any two values with equal
				// text match.
				return x.username == y.username
					&& x.realm == y.realm
					&& x.charset == y.charset
					&& x.iContextProps.GetProp((int)(ContextPropsKeysEnum.Browser)).ToString() == y.iContextProps.GetProp((int)(ContextPropsKeysEnum.Browser)).ToString()
					;
			}

			public int GetHashCode(HA1CacheKey obj)
			{
				// XOR of the four hashes; a null username, realm, charset or Browser property
				// throws NullReferenceException here.
				return obj.username.GetHashCode()
					^ obj.realm.GetHashCode()
					^ obj.charset.GetHashCode()
					^ obj.iContextProps.GetProp((int)(ContextPropsKeysEnum.Browser)).ToString().GetHashCode()
					;
			}

			#endregion
		}
	}
	
}
