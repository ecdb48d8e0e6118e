using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
using D7VEMLib;
using System;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    /// <summary>
    /// Subscribers pool accessor.
    /// </summary>
    /// <remarks>
    /// Get and share some subscribers from a pool of subscribers.
    /// </remarks>
    class SubscribersPoolAccess : IDisposable
    {
        /// <summary>
        /// The semaphore on this pool caps how many accessors hold a subscriber id at once.
        /// </summary>
        SubscribersPool _realSubscribersPool;
        /// <summary>
        /// Set only when the semaphore wait succeeded; cleared when the slot is released, so the
        /// semaphore is released at most once.
        /// </summary>
        bool _gotAccess;

        string _realSubscriberId;
        /// <summary>
        /// The real subscriber id.
        /// </summary>
        public string RealSubscriberId
        {
            get
            {
                lock (this)
                {
                    return _realSubscriberId;
                }
            }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~SubscribersPoolAccess()
        {
            // Dispose calling.
            Dispose();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="realSubscribersPool">associated subscribers pool</param>
        /// <param name="milliSecondsTimeout">timeout to find another</param>
        public SubscribersPoolAccess(SubscribersPool realSubscribersPool, int milliSecondsTimeout)
        {
            _realSubscribersPool = realSubscribersPool;
            // On timeout no slot is held, and the exception below leaves nothing to release.
            _gotAccess = realSubscribersPool.SemRealSubscribers.WaitOne(milliSecondsTimeout);

            if (!_gotAccess)
            {
                throw new Exception("can't get another subscriber");
            }

            // get a place
            var realSubscribers = realSubscribersPool.RealSubscribers;
            // A null result means no idle id is pooled; a new subscriber is created below.
            var realSubscriberId = realSubscribers.GetAndRemoveFirst();

            // if not found, create one
            if (null == realSubscriberId)
            {
                // The office COM object is released when this block ends, after Subscribe has
                // returned the id.
                using (var autoReleaseVemOffice = new ggotools.InteropServices.AutoReleaseComObjects())
                {
                    var d = Helpers.GetVemOffice();
                    autoReleaseVemOffice.Insert(0, d);
                    realSubscriberId = d.Subscribe();
                }
            }

            _realSubscriberId = realSubscriberId;
        }


        /// <summary>
        /// Puts the id back at the front of the list, so the most recently used id is handed out
        /// next, then frees the semaphore slot.
        /// </summary>
        void ShareSubscriberWithOthers()
        {
            lock (this)
            {
                // Runs only while access is held, so both Dispose and the finalizer can call it
                // without a second release.
                if (_gotAccess && _realSubscribersPool.SemRealSubscribers != null)
                {
                    var realSubscribers = _realSubscribersPool.RealSubscribers;
                    if (null != _realSubscriberId)
                    {
                        realSubscribers.InsertFirst(_realSubscriberId);
                    }

                    _gotAccess = false;
                    _realSubscribersPool.SemRealSubscribers.Release();
                }
            }
        }

        /// <summary>
        /// Share subscriber with another entity.
        /// </summary>
        public void Dispose()
        {
            // Nested lock on the same object; Monitor locks are reentrant, so
            // ShareSubscriberWithOthers can lock again.
            lock (this)
            {
                ShareSubscriberWithOthers();
            }
        }
    }
}
