/*
 * Holds one slot of the pool semaphore and one real subscriber id for its lifetime. The
 * constructor takes the slot and then reuses an idle subscriber or creates one through the office.
 * Dispose, which the finalizer also runs, pushes the id back onto the idle list and releases the
 * slot, and does so only once.
 */
using System;
using D7VEMLib;
using ZalviRo.dordelix.InteropServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    internal class SubscribersPoolAccess : IDisposable
    {
        SubscribersPool _realSubscribersPool;

        bool _gotAccess;
        string _realSubscriberId;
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

        ~SubscribersPoolAccess()
        {
            Dispose();
        }

        public SubscribersPoolAccess(SubscribersPool realSubscribersPool, int milliSecondsTimeout)
        {
            _realSubscribersPool = realSubscribersPool;
            // Waits up to milliSecondsTimeout for a slot; on timeout it throws before any
            // subscriber is taken.
            _gotAccess = realSubscribersPool.SemRealSubscribers.WaitOne(milliSecondsTimeout);
            if (!_gotAccess)
                throw new Exception("can't get another subscriber");
            string id = realSubscribersPool.RealSubscribers.GetAndRemoveFirst();
            // With no idle subscriber, a new one is created through the office.
            if (id == null)
            {
                using (AutoReleaseComObjects autoRelease = new AutoReleaseComObjects())
                {
                    IVEMOffice office = Helpers.GetVemOffice();
                    autoRelease.Insert(0, office);
                    id = office.Subscribe();
                }
            }
            _realSubscriberId = id;
        }

        private void ShareSubscriberWithOthers()
        {
            lock (this)
            {
                // Clearing _gotAccess turns repeated calls into no-ops. A null semaphore means the
                // pool was disposed; then the id is not returned and no slot is released.
                if (_gotAccess && _realSubscribersPool.SemRealSubscribers != null)
                {
                    ISubscribersList realSubscribers = _realSubscribersPool.RealSubscribers;
                    if (_realSubscriberId != null)
                        realSubscribers.InsertFirst(_realSubscriberId);
                    _gotAccess = false;
                    _realSubscribersPool.SemRealSubscribers.Release();
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                ShareSubscriberWithOthers();
            }
        }
    }
}
