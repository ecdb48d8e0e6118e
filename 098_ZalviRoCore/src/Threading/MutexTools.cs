/*
 * Opens or creates a named mutex whose access rule gives the world SID full control, so processes
 * under other accounts can open it.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace ZalviRo.Core.Threading
{
	public static class MutexTools
	{
		public static Mutex GetPublicNamedMutex(string mutexName, bool addGlobalPrefix = true, bool lockNow = true)
		{
			var security = new MutexSecurity();
			var everyoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
			security.AddAccessRule(everyoneRule);

			if (addGlobalPrefix)
				mutexName = "Global\\" + mutexName;

			bool createdNew;
			var mutex = new Mutex(false, mutexName, out createdNew, security);
			// WaitOne has no timeout, so the call blocks until this thread owns the mutex, and
			// that thread must release it.
			if (lockNow)
				mutex.WaitOne();
			return mutex;
		}
	}
}
