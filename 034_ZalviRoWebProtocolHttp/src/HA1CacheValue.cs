/*
 * Holds one cached HA1 and its expiry. HA1 reads and writes lock the instance, and an entry with
 * no ExpireDate never reports expiry.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	public class HA1CacheValue : ICacheExpiration
	{
		public Nullable<DateTime> ExpireDate { get; set; }

		private string ha1;

		public string HA1
		{
			get
			{
				lock (this)
				{
					return this.ha1;
				}
			}

			set
			{
				lock (this)
				{
					this.ha1 = value;
				}
			}
		}

		public bool HasExpired()
		{
			DateTime dateTime = DateTime.Now;

			if (ExpireDate != null)
			{
				// Inclusive: a value expiring exactly now counts as expired.
				if (ExpireDate <= dateTime) { return true; }
			}

			return false;
		}
	}
	
}
