/*
 * A cache entry holding one HttpSessionState plus its expiry policy. For out-of-process sessions
 * the entry expires after the session timeout; otherwise it never expires by itself.
 */
using ZalviRo.Core.Collections.Generic;

namespace DVWEB
{
	public class SessionsCacheValue : ICacheExpiration
	{
		#region IsExpired
		public class ExpiresWithTimeoutInMinutes : ICacheExpiration
		{
			System.DateTime expirationDate;

			public ExpiresWithTimeoutInMinutes(int timeoutInMinutes)
			{
				// Uses local time. For a 20-minute timeout created at time T, HasExpired turns
				// true from T+20 minutes, inclusive.
				expirationDate = System.DateTime.Now.AddMinutes(timeoutInMinutes);
			}

			public bool HasExpired()
			{
				return System.DateTime.Now >= expirationDate;
			}
		}

		public class ExpiresManually : ICacheExpiration
		{
			public bool HasExpired()
			{
				return false;
			}
		}

		ICacheExpiration iCacheExpiration;

		public SessionsCacheValue(System.Web.SessionState.HttpSessionState s)
		{
			Session = s;
			if (Global.NotInProcessSession)
			{
				iCacheExpiration = new ExpiresWithTimeoutInMinutes(Global.SessionTimeoutInMinutes);
			}
			else
			{
				iCacheExpiration = new ExpiresManually();
			}
		}

		public bool HasExpired()
		{
			return iCacheExpiration.HasExpired();
		}
		#endregion

		#region Session
		public System.Web.SessionState.HttpSessionState Session
		{
			get;
			private set;
		}
		#endregion
	}
}
