/*
 * Wraps HA1Cache.GetHA1 in a wait loop. While the cache reports a pending computation, it waits on
 * an event set by OnHA1Calculated and asks again. It ends by throwing the stored error or
 * returning the HA1.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	public class HA1CacheGetHA1Helper
	{
		private const int waitDelay = 100;

		private HA1Cache cache;

		private HA1CalculatedOrNotEventArgs args = null;
		private ManualResetEvent ha1CalculatedOrNotEvent = new ManualResetEvent(false);

		/// <summary>
		/// 2 * 60 * 1000 / 100 = 1200 waits of up to 100 ms each, about two minutes.
		/// </summary>
		private int crasyLoopWatchDogMaxCount = 2 * 60 * 1000 / waitDelay; // we try during 120 sec => 2 minutes

		public HA1CacheGetHA1Helper(HA1Cache cache)
		{
			this.cache = cache;
			this.cache.OnHA1Calculated += cache_OnHA1Calculated;
		}

		public string GetHA1(IContextProps iContextProps, string username, string realm, string charset, int timeoutInSeconds, ICalculateDigestHA1 iCalculateDigestHA1)
		{
			HA1CalculatedOrNotEventArgs args = null;
			args = cache.GetHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);

			int i = 0; // crasy loop watchdog dirty

			// as long as its is an empty string = pending calculation in some other thread
			while (args.HA1 == String.Empty)
			{
				// Any finished computation on the shared cache sets the event, so waking only
				// prompts a re-query; the timeout keeps the loop polling even without a signal.
				if (ha1CalculatedOrNotEvent.WaitOne(waitDelay)) { ha1CalculatedOrNotEvent.Reset(); }

				if (++i >= crasyLoopWatchDogMaxCount) { throw new TimeoutException("did not get a status in a timely fashion in HA1CacheGetHA1Helper.GetHA1()"); }

				// If the other computation failed, its entry now holds null, so this call starts a
				// fresh calculation on this thread.
				args = cache.GetHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);
			}

			if (args.ex != null)
			{
				throw args.ex;
			}

			return args.HA1;
		}

		public void SetPendingDelay(int timeoutInSeconds)
		{
			// E.g. 30 seconds gives 300 waits.
			this.crasyLoopWatchDogMaxCount = timeoutInSeconds * 1000 / waitDelay;
		}

		void cache_OnHA1Calculated(object sender, EventArgs e)
		{
			var args = (HA1CalculatedOrNotEventArgs)e;
			this.args = args;

			this.ha1CalculatedOrNotEvent.Set();
		}
	}
}
