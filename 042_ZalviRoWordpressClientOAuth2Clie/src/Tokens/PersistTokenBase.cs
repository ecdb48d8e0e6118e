/*
 * Gives each token store a machine-wide named mutex derived from its hashed key, so processes
 * sharing the same storage take turns. If no lock is won within 60 seconds, Wait throws
 * TimeoutException naming the unhashed key. The caller owns the returned Mutex and must release it
 * after locking, then dispose it.
 */
using System;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
    public abstract class PersistTokenBase
    {
        protected abstract string GetKey(bool hash = true);

        public Mutex GetTokenStorageMutex(bool lockNow)
        {
            string key = GetKey();
            Mutex mutex = CreateMutex(key);
            if (lockNow)
                Wait(mutex, key);
            return mutex;
        }

        protected void Wait(Mutex mutex, string key, int delayInMS = 60000)
        {
            if (!mutex.WaitOne(delayInMS))
                throw new TimeoutException($"Could not lock token storage mutex [{key}] for accessing [{GetKey(false)}]. Please try later.");
        }

        protected Mutex CreateMutex(string name)
        {
            MutexSecurity ms = new MutexSecurity();

            // Everyone is granted full control and the name carries the Global\ prefix, so
            // processes under other accounts and sessions open the same mutex. It is created
            // unowned.
            MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            ms.AddAccessRule(rule);

            bool m;
            var mtx = new Mutex(false, @"Global\" + "oauth_access_token_lock_" + name, out m, ms);
            return mtx;
        }
    }
}
