/*
 * Turns the cache's non-blocking HA1 lookup into a blocking call. The constructor subscribes to
 * OnHA1Calculated. GetHA1 then re-queries the cache while the answer is the empty pending
 * placeholder, waking either on a notification or after each 100 ms wait.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using System.Threading;

    public class HA1CacheGetHA1Helper
    {
        private const int waitDelay = 100;
        private HA1Cache cache;
        private HA1CalculatedOrNotEventArgs args;
        private ManualResetEvent ha1CalculatedOrNotEvent = new ManualResetEvent(false);

        /// <summary>
        /// Counts 100 ms waits that end with no notification; the default 1200 allows about 120
        /// seconds.
        /// </summary>
        private int crasyLoopWatchDogMaxCount = 1200;

        public HA1CacheGetHA1Helper(HA1Cache cache)
        {
            this.cache = cache;
            this.cache.OnHA1Calculated += new EventHandler(cache_OnHA1Calculated);
        }

        public string GetHA1(IContextProps iContextProps, string username, string realm, string charset, int timeoutInSeconds, ICalculateDigestHA1 iCalculateDigestHA1)
        {
            HA1CalculatedOrNotEventArgs eventArgs = cache.GetHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);
            int infiniteLoopCounterCheck = 0;
            // A re-query that finds a failed entry (HA1 null) starts the calculation in this
            // thread, and its result ends the loop.
            while (eventArgs.HA1 == string.Empty)
            {
                // The event is set by any HA1Calculated notification from this cache, not only for
                // this key, so a signal only prompts a fresh query of the cache.
                if (ha1CalculatedOrNotEvent.WaitOne(waitDelay))
                {
                    ha1CalculatedOrNotEvent.Reset();
                    eventArgs = cache.GetHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);
                }
                else
                {
                    // Only timed-out waits count toward the limit, so frequent notifications for
                    // other keys can keep the loop running longer.
                    if (++infiniteLoopCounterCheck >= crasyLoopWatchDogMaxCount)
                    {
                        throw new TimeoutException("did not get a status in a timely " +
                            "fashion in HA1CacheGetHA1Helper.GetHA1()");
                    }
                    eventArgs = cache.GetHA1(iContextProps, username, realm, charset, timeoutInSeconds, iCalculateDigestHA1);
                }
            }

            // A failed calculation arrives with ex set, and its exception is rethrown to the
            // caller.
            if (eventArgs.ex != null)
            {
                throw eventArgs.ex;
            }

            return eventArgs.HA1;
        }

        public void SetPendingDelay(int timeoutInSeconds)
        {
            // For example, 30 seconds gives 30000 / 100 = 300 waits; values under one second give
            // 0, so the first timed-out wait throws.
            crasyLoopWatchDogMaxCount = (timeoutInSeconds * 1000) / waitDelay;
        }

        private void cache_OnHA1Calculated(object sender, EventArgs e)
        {
            HA1CalculatedOrNotEventArgs eventArgs = (HA1CalculatedOrNotEventArgs)e;
            this.args = eventArgs;
            ha1CalculatedOrNotEvent.Set();
        }
    }
}
