/*
 * Limits how many real subscribers can be in use at once with a named Windows semaphore sized from
 * the D7VEM_MaxRealSubscribers INI setting, 200 by default. It also owns the list of idle real
 * subscriber ids. Because the semaphore is named and its rule grants everyone full control, any
 * process opening the same name shares the same count. Dispose, also run by the finalizer, deletes
 * idle subscribers and closes the semaphore handle.
 */
using System;
using System.Security.AccessControl;
using System.Threading;
using System.Runtime;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using System.Security.Principal;
using ZalviRo.ggotools;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    class SubscribersPool : IDisposable
    {
        ~SubscribersPool()
        {
            Dispose();
        }
        #region Private Data
        private int _maxSimultaneousRealSubscribers;
        private Semaphore _semRealSubscribers;
        #endregion Private Data

        #region Properties
        public int MaxSimultaneousRealSubscribers { get { return _maxSimultaneousRealSubscribers; } }
        public ISubscribersList RealSubscribers { get { return _realSubscribers; } }
        public Semaphore SemRealSubscribers { get { return _semRealSubscribers; } }
        #endregion Properties

        #region Private Data
        /// <summary>
        /// Stores idle real subscriber ids between uses; Dispose deletes them from D7VEM.
        /// </summary>
        private SubscribersList _realSubscribers = new SubscribersList();
        #endregion Private Data

        public SubscribersPool()
        {
            ggotools.Misc.Ini ini = new ggotools.Misc.Ini();
            var settings = new ZalviRo.Configuration.Common.Settings();
            string iniFile = settings.GetProperty("zalviro.data.ddi.aliases.filepath");
            _maxSimultaneousRealSubscribers = ini.GetProfileInt("General", "D7VEM_MaxRealSubscribers", 200, iniFile);

            bool created;

            SemaphoreSecurity semSecurity = new SemaphoreSecurity();

            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            SemaphoreAccessRule semRule = new SemaphoreAccessRule(sid, SemaphoreRights.FullControl, AccessControlType.Allow);
            semSecurity.AddAccessRule(semRule);

            // If a semaphore with this name already exists, it is opened and the count arguments
            // are ignored; created is not checked here.
            _semRealSubscribers = new Semaphore(MaxSimultaneousRealSubscribers, MaxSimultaneousRealSubscribers, "dvweb_d7vem_sem", out created, semSecurity);
        }

        /// <summary>
        /// Grabs every free slot, waiting up to 10 ms for each, then releases them all in the
        /// finally block. It returns the maximum minus the free count. Example: a maximum of 200
        /// with 185 slots taken gives 15. While it probes, the grabbed slots briefly block other
        /// waiters.
        /// </summary>
        public int GetActiveSubscribersCount()
        {
            int c = 0;
            try
            {
                while (_semRealSubscribers.WaitOne(10))
                    ++c;
            }
            finally
            {
                if (c > 0)
                    _semRealSubscribers.Release(c);
            }
            return (MaxSimultaneousRealSubscribers - c);
        }

        #region IDisposable Members

        /// <summary>
        /// The semaphore field is nulled before it is disposed, so a second call skips it and
        /// SemRealSubscribers returns null afterwards.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                try
                {
                    _realSubscribers.DeleteAllAvailableSubscribers();
                }
                catch (Exception) { }
                try
                {
                    if (_semRealSubscribers != null)
                    {
                        IDisposable tmp = _semRealSubscribers;
                        _semRealSubscribers = null;
                        tmp.Dispose();
                    }
                }
                catch (Exception) { }

            }
        }

        #endregion
    }
}
