/*
 * Turns the status reported by LoginsCache.ValidateLogin into a blocking yes or no. Authenticate
 * holds a named mutex per user, starts or joins a validation, and waits until Notify reports the
 * result or the watchdog runs out.
 */
using System;
using System.Text;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	public class LoginCacheValidateLoginHelper : INotifyAuthenticatedOrNot, IDisposable
	{
		private const int waitDelay = 100;

		private LoginsCache cache;

		private bool authenticated = false;
		private ManualResetEvent ha1CalculatedOrNotEvent = new ManualResetEvent(false);

		private int crasyLoopWatchDogMaxCount = 2 * 60 * 1000 / waitDelay; // we try during 120 sec => 2 minutes

		public LoginCacheValidateLoginHelper(LoginsCache cache)
		{
			this.cache = cache;
		}

		public bool Authenticate(IValidateUsernamePassword iValidateUsernamePassword, string user, string password, int timeoutInSeconds)
		{
			var security = new MutexSecurity();
			MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
			security.AddAccessRule(rule);

			bool createdNew;
			// The mutex name uses the 32-character hex MD5 of the username, so any caller opening
			// the same name for the same user waits here. The access rule grants everyone full
			// control over the mutex.
			using (var mutex = new Mutex(false, "dvweb_logincachehlp_lock_" + md5(user), out createdNew, security))
			{
				mutex.WaitOne();

				try
				{
					this.authenticated = false;
					// Clears the result of any earlier call before this object is passed as the
					// notifier.
					this.ha1CalculatedOrNotEvent.Reset();
					var originalStatus = cache.ValidateLogin(user, password, timeoutInSeconds, iValidateUsernamePassword, this);

					int i = 0; // crasy loop watchdog dirty

					// as long as the status is pending = pending calculation in some other thread
					while (originalStatus == ValidateLoginStatusEnum.Pending)
					{
						// Notify sets authenticated before signalling, so breaking out here reads
						// the finished result.
						if (ha1CalculatedOrNotEvent.WaitOne(waitDelay)) { break; }

						if (++i >= crasyLoopWatchDogMaxCount) { throw new TimeoutException("did not get a status in a timely fashion in LoginCacheValidateLoginHelper.Authenticate()"); }

						// The re-query passes timeout 0 and a null validator. A Validated or
						// NotValidated entry notifies this object and ends the loop; Default also
						// ends it, with authenticated still false.
						originalStatus = cache.ValidateLogin(user, password, 0, null, this);
					}
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}

			return authenticated;
		}

		public void SetPendingDelay(int timeoutInSeconds)
		{
			this.crasyLoopWatchDogMaxCount = timeoutInSeconds * 1000 / waitDelay;
		}


		public void Notify(AuthenticatedOrNotEventArgs e)
		{
			var args = e;
			this.authenticated = args.Authenticated;
			this.ha1CalculatedOrNotEvent.Set();
		}

		public void Dispose()
		{

		}

		private static string md5(string s)
		{
			var md5 = System.Security.Cryptography.MD5.Create();
			var data = System.Text.Encoding.Unicode.GetBytes(s);
			var hash = md5.ComputeHash(data);

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2"));
			}

			return sb.ToString();
		}

	}
}
