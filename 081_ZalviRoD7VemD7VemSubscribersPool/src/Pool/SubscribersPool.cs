/*
 * Owns the list of idle real subscribers and a named system semaphore that caps how many real
 * subscribers are in use. The cap comes from D7VEM_MaxRealSubscribers in the ini file, with 200 as
 * the default. The semaphore is named and grants full control to everyone, so every process that
 * opens it shares the same count. SubscribersPoolAccess waits on it to take a slot and releases it
 * to give the slot back.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using ZalviRo.Configuration.Common;
using ZalviRo.dordelix.Misc;
using Ini = ZalviRo.dordelix.Misc.Ini;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    internal class SubscribersPool : IDisposable
    {

        SubscribersList _realSubscribers = new SubscribersList();

        int _maxSimultaneousRealSubscribers;
        public int MaxSimultaneousRealSubscribers
        {
            get { return _maxSimultaneousRealSubscribers; }
        }

        public ISubscribersList RealSubscribers
        {
            get { return _realSubscribers; }
        }

        private Semaphore _semRealSubscribers;
        public Semaphore SemRealSubscribers
        {
            get { return _semRealSubscribers; }
        }

        public SubscribersPool()
        {
            Ini ini = new Ini();
            string path = new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.data.ddi.aliases.filepath");
            _maxSimultaneousRealSubscribers = ini.GetProfileInt("General", "D7VEM_MaxRealSubscribers", 200, path);
            Boolean createdNew;
            SemaphoreSecurity semaphoreSecurity = new SemaphoreSecurity();
            SemaphoreAccessRule rule = new SemaphoreAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), SemaphoreRights.FullControl, AccessControlType.Allow);
            semaphoreSecurity.AddAccessRule(rule);
            // If the named semaphore already exists, createdNew is false and the existing one is
            // opened with its current count and its original maximum; the local cap is not applied
            // to it.
            _semRealSubscribers = new Semaphore(MaxSimultaneousRealSubscribers,
                                                MaxSimultaneousRealSubscribers,
                                                "dvweb_d7vem_sem", out createdNew, semaphoreSecurity);
        }

        /// <summary>
        /// Counts free slots by taking them with 10 ms waits until one fails, then releases them
        /// all in finally. Example: cap 200 with 5 in use gives 195 successful waits, 195 releases
        /// and a result of 5. The figure is approximate while other threads take or release slots.
        /// </summary>
        public int GetActiveSubscribersCount()
        {
            int nb = 0;
            try
            {
                while (_semRealSubscribers.WaitOne(10))
                    nb += 1;
            }
            finally
            {
                if (nb > 0)
                    _semRealSubscribers.Release(nb);
            }
            return MaxSimultaneousRealSubscribers - nb;
        }

        ~SubscribersPool()
        {
            Dispose();
        }

        /// <summary>
        /// The finalizer also ends up here. Idle subscribers are deleted first; the field is then
        /// set to null before the semaphore is disposed, so SubscribersPoolAccess sees null and
        /// skips its release.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                try
                {
                    _realSubscribers.DeleteAllAvailableSubscribers();
                }
                catch (Exception)
                {
                }
                try
                {
                    if (_semRealSubscribers != null)
                    {
                        var sem = _semRealSubscribers;
                        _semRealSubscribers = null;
                        sem.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
