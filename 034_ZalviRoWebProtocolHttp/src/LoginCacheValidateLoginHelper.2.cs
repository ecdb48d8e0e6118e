/*
 * Blocks a caller until the login cache reports whether a username and password are valid.
 * Authenticate takes a named mutex per user and asks LoginsCache.ValidateLogin. While the status
 * is Pending, it waits on an event that the cache sets through Notify, re-polling every 100 ms.
 * The boolean returned comes from Notify, not from the status value.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using System.Security.AccessControl;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;

    public class LoginCacheValidateLoginHelper : INotifyAuthenticatedOrNot, IDisposable
    {
        private const int waitDelay = 100;
        private LoginsCache cache;

        /// <summary>
        /// Written only by Notify; it stays false if no notification arrives.
        /// </summary>
        private bool authenticated = false;

        private ManualResetEvent authenticatedOrNotEvent = new ManualResetEvent(false);

        private int crasyLoopWatchDogMaxCount = 1200;

        public LoginCacheValidateLoginHelper(LoginsCache cache)
        {
            this.cache = cache;
        }

        public bool Authenticate(IValidateUsernamePassword iValidateUsernamePassword, string user, string password, int timeoutInSeconds)
        {
            // Grants full control of the mutex to the world SID, so processes under other accounts
            // can open the same named mutex.
            MutexSecurity security = new MutexSecurity();
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            MutexAccessRule usersRule = new MutexAccessRule(everyone, MutexRights.FullControl, AccessControlType.Allow);
            security.AddAccessRule(usersRule);

            bool createdNew;
            // The name includes the uppercase hex MD5 of the username. Callers for the same user,
            // in this process or another, wait on each other here, while other users go ahead in
            // parallel.
            string mutexName = "dvweb_logincachehlp_lock_" + md5(user);
            using (Mutex mutex = new Mutex(false,
                 mutexName, out createdNew, security))
            {
                mutex.WaitOne();
                try
                {
                    var result = this.cache.ValidateLogin(user, password, timeoutInSeconds, iValidateUsernamePassword, this);
                    int infiniteLoopCounterCheck = 0;
                    while (result == ValidateLoginStatusEnum.Pending)
                    {
                        if (authenticatedOrNotEvent.WaitOne(waitDelay))
                        {
                            break;
                        }
                        else
                        {
                            // With the default 1200, the caller gives up after about 120 seconds
                            // of 100 ms waits. The TimeoutException still releases the mutex
                            // through the finally block.
                            if (++infiniteLoopCounterCheck >= crasyLoopWatchDogMaxCount)
                            {
                                throw new TimeoutException("did not get a status in a timely " +
                                    "fashion in LoginCacheValidateLoginHelper.Authenticate()");
                            }
                            // Unlike the first call, polls pass a zero timeout and no validator.
                            // The loop ends on a non-Pending status or when the event is set.
                            result = cache.ValidateLogin(user, password, 0, null, this);
                        }
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

            return this.authenticated;
        }

        public void SetPendingDelay(int timeoutInSeconds)
        {
            // For example, 60 seconds gives 60000 / 100 = 600 polls.
            crasyLoopWatchDogMaxCount = (timeoutInSeconds * 1000) / waitDelay;
        }

        /// <summary>
        /// Event handler for the cache event.
        /// Only valid until we get a result != pending -> cache providers don't need to unsubscribe
        /// </summary>
        /// <param name="e"></param>
        public void Notify(AuthenticatedOrNotEventArgs e)
        {
            var eventArgs = e;
            // The flag is stored before the event is set, so the waiting loop sees the new value
            // when it wakes.
            this.authenticated = eventArgs.Authenticated;
            authenticatedOrNotEvent.Set();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Compute the md5 of a string
        /// </summary>
        /// <param name="s">string to md5.</param>
        /// <returns>upper case hex string md5 of s</returns>
        private static string md5(string s)
        {
            MD5 m1 = MD5.Create();
            var bytes = Encoding.Unicode.GetBytes(s);
            var hash = m1.ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
