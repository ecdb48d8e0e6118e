/*
 * Holds one cached login status and its expiry for LoginsCache. Status reads and writes lock the
 * instance. HasExpired is true once ExpireDate is reached, and never when ExpireDate is null.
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
	public class LoginCacheValue : ICacheExpiration
	{
		public Nullable<DateTime> ExpireDate { get; set; }

		private ValidateLoginStatusEnum status;

		public ValidateLoginStatusEnum Status
		{
			get
			{
				lock (this)
				{
					return this.status;
				}
			}

			set
			{
				lock (this)
				{
					this.status = value;
				}
			}
		}

		public bool HasExpired()
		{
			DateTime dateTime = DateTime.Now;

			if (ExpireDate != null)
			{
				if (ExpireDate <= dateTime) { return true; }
			}

			return false;
		}
	}
	
}
