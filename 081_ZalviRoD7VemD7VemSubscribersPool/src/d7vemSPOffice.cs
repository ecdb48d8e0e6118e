using System;
using System.Collections;
using System.Runtime.InteropServices;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.Core;
using D7VEMLib;
using D7VEMSERVICELib;

using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
using ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool;

namespace ZalviRo.D7Vem.D7VemSubscribersPool {
    /// <summary>
    /// COM clients bind to this GUID, so changing it breaks existing registrations.
    /// </summary>
    [Guid("7900F450-4F3C-40eb-9498-2287FA142993")]
    [ComVisible(true) // needs to to for ASP.Net host's RPC/DCOM proxy to call this
    , ComDefaultInterface(typeof(D7VEMLib.IVEMOffice))] // we aggregate classes so we have to say which one is default to do this...
    /// <summary>
    /// Command router.
    /// </summary>
    public class d7vemSPOffice : IVEMOffice, IVEMOffice2, IDisposable, Id7vemSPOffice {

        // ~~~~~~~~~~~~~~~~~~~~
        private static bool _poolDisposed = false;
        /// <summary>
        /// Created lazily on first use. Once DisposePool has run, every access throws
        /// PoolIsNowDisposed, so the pool is never recreated.
        /// </summary>
        internal static SubscribersPool Pool {
            get { // locked while the pool is created: callers arriving at once must share one pool
                if (_poolDisposed) {
                    d7vemSPException.ThrowPoolDisposed();
                }

                lock (_poolSync) {
                    if (_pool == null) {
                        _pool = new SubscribersPool();
                    }
                }

                return _pool;
            }
        }
        public static bool PoolDisposed {
            get { // doesn't need locking as inner SubscribersPool object takes care of this
                return _poolDisposed;
            }
        }
        // ~~~~~~~~~~~~~~~~~~~~
        //
        private static SubscribersPool _pool = null;
        private static readonly object _poolSync = new object();
        /// <summary>
        /// Created with the type and not touched by DisposePool.
        /// </summary>
        private static Subscribers _virtualPool = new Subscribers();
        internal static Subscribers VirtualPool { get { return _virtualPool; } }

        // ~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Destructor.
        /// </summary>
        ~d7vemSPOffice() {
            Dispose();
        }

        public d7vemSPOffice() {
        }

        public void BrowseSubscribers(ref object ret) {
            // lock should not be necessary - contained object _virtualPool uses .Dictionary which is thread-safe (only IComparer (or delegates) would be of concern)
            ret = _virtualPool.BrowseSubscribers();
        }

        /// <summary>
        /// Only the office is released on exit. The created object is returned to the caller
        /// unreleased.
        /// </summary>
        public Object CreateObject(string ProgID) {
            // This one is important because it enabled creating a d7vemHelper.Help in d7vemSPOffice.Invoke, eventually.
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMOffice theOffice = Helpers.GetVemOffice();
                autoReleaseComObjects.Insert(0, theOffice); // cleanup on exit

                return theOffice.CreateObject(ProgID);
            }
        }
        public void Delete(string ID) {
            // lock should not be necessary - contained object _virtualPool uses .Dictionary which is thread-safe (only IComparer (or delegates) would be of concern)
            _virtualPool.Delete(ID);
        }
        public void DeleteAll() {
            // lock should not be necessary - contained object _virtualPool uses .Dictionary which is thread-safe (only IComparer (or delegates) would be of concern)
            _virtualPool.DeleteAll();
        }
        /// <summary>
        /// The as cast yields null when the entry is not a VEMExportManager.
        /// </summary>
        public VEMExportManager Enter(string ID) {
            // lock should not be necessary - contained object _virtualPool uses .Dictionary which is thread-safe (only IComparer (or delegates) would be of concern)
            return _virtualPool.Enter(ID) as VEMExportManager;
        }
        /// <summary>
        /// Subscribe: virtual pool => real subscribers pool
        /// </summary>
        /// <returns></returns>
        public string Subscribe() {
            // lock should not be necessary - _virtualPool.Subscribe() does locking itself
            return _virtualPool.Subscribe();
        }
        /// <summary>
        /// SubscribeEx: virtual pool => real subscribers pool => d7vemSubscribersPool.InternalCreateRealSubscriber
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <returns></returns>
        public string SubscribeEx(string ConnectionID) {
            // lock should not be necessary - _virtualPool.SubscribeEx() does locking itself
            return _virtualPool.SubscribeEx(ConnectionID);
        }

        public void OnOutputsChanged() {
            // lock should not be necessary - _virtualPool.OnOutputsChanged() does locking itself
            _virtualPool.OnOutputsChanged();
        }
        public object BrowseSubscribers2() {
            // lock should not be necessary - contained object _virtualPool uses .Dictionary which is thread-safe (only IComparer (or delegates) would be of concern)
            return _virtualPool.BrowseSubscribers();
        }
        public bool IsValidSubscriberId(string ID) {
            // lock should not be necessary - contained object _virtualPool uses .Dictionary which is thread-safe (only IComparer (or delegates) would be of concern)
            return _virtualPool.IsValidSubsriberId(ID);
        }
        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        /// <summary>
        /// Immediately destroys the VEM Subscribers Pool instance.
        /// </summary>
        /// <param name="flags">(obsolete)</param>
        /// <param name="extra">(obsolete)</param>
        public void DisposePool(int flags, object extra) {
            ZalviRo.Core.Win32.Kernel.OutputDebugString("d7vemSPOffice.DisposePool\n");

            // Repeated calls do nothing. A failing Dispose is swallowed and the pool is still
            // marked disposed. Leaving _pool set while _poolDisposed is true makes Pool throw
            // rather than build a new pool.
            if (!_poolDisposed) { // also ensures that _pool (if exists) is not disposed when referenced
                try {
                    if (_pool != null) {
                        _pool.Dispose();
                        // don't ever: _pool = null;
                    }
                }
                catch (System.Exception) { }

                _poolDisposed = true;
            }
        }
        /// <summary>
        /// Returns an instance of the VEM SubscriberController.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// On behalf of the VEM Subscribers Pool. This behavior is needed to avoid certain deadlocks regarding...
        /// Publishing PDF friom an arbitrary C++ ASP.Net host into another arbitrary C++ ASP.Net host 
        /// ...especially with queue-handling VEMs.
        /// </remarks>
        public IVEMSubscriberController GetSubscriberController() {
            // Returns a new, stateless controller on each call.
            return new d7vemSPSubscriberController();
        }

        /// <summary>
        /// Returns the identifier of the thread this object was created in.
        /// </summary>
        /// <returns></returns>
        public System.UInt32 GetThreadId() {
            // Returns the OS thread ID of the calling thread.
            return (System.UInt32)AppDomain.GetCurrentThreadId();
        }
        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        /// <summary>
        /// Returns the count of idle subscribers in the pool.
        /// </summary>
        /// <returns></returns>
        public int GetAvailableSubscribersCount() {
            // lock should not be necessary - subscriber pool access object does this
            return d7vemSPOffice.Pool.RealSubscribers.GetAvailableSubscribersCount();
        }
        /// <summary>
        /// Returns the count of subscribers in the pool.
        /// </summary>
        /// <returns></returns>
        public int GetKnownSubscribersCount() {
            // lock should not be necessary - subscriber pool access object does this
            return d7vemSPOffice.Pool.RealSubscribers.GetKnownSubscribersCount();
        }
        /// <summary>
        /// Returns the count of busy subscribers in the pool.
        /// </summary>
        /// <returns></returns>
        public int GetActiveSubscribersCount() {
            // lock should not be necessary - subscriber pool access object does this
            return d7vemSPOffice.Pool.GetActiveSubscribersCount();
        }
        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        private static bool updateFlag(bool currentValue, int flags, bool add, Id7vemSPOfficeSetFlagsEnum flagToTest) {
            // The value changes only when flagToTest's bit is set in flags; otherwise currentValue
            // is returned as is. For example, flags=0 leaves it unchanged.
            if ((flags & (int)flagToTest) != 0) {
                if (add) {
                    currentValue = true;
                } else {
                    currentValue = false;
                }
            }

            return currentValue;
        }
        /// <summary>
        /// Updates the enabled/ desabled feature flags Id7vemSPOfficeSetFlagsEnum.
        /// </summary>
        /// <param name="remove"></param>
        /// <param name="add"></param>
        /// <param name="extra"></param>
        public void ModifyFlags(int remove, int add, object extra) {
            // [Forcing InProc might be not be available with all implementations d7vem LEO versions and VEMServices versions]


            Helpers.ForceInProcess = updateFlag(Helpers.ForceInProcess, remove, false /* remove only*/,
                Id7vemSPOfficeSetFlagsEnum.UseD7VEMInProcess);
            // Removals are applied before additions, so a flag present in both remove and add ends
            // up enabled.
            Helpers.ForceInProcess = updateFlag(Helpers.ForceInProcess, add, true /* add only*/,
                Id7vemSPOfficeSetFlagsEnum.UseD7VEMInProcess);

            Helpers.DisableGCCollect = updateFlag(Helpers.DisableGCCollect, remove, false /* remove only*/,
                Id7vemSPOfficeSetFlagsEnum.DisableAutomaticGCCollect);
            Helpers.DisableGCCollect = updateFlag(Helpers.DisableGCCollect, add, true /* add only*/,
                Id7vemSPOfficeSetFlagsEnum.DisableAutomaticGCCollect);
        }
        public void GC_Collect(int flags, object extra) {
            GC.Collect();

            // A value of 1 also waits for pending finalizers. Any other value only collects.
            switch (flags) {
                case 1: // also wait for the finalizers
                    GC.WaitForPendingFinalizers();
                    break;
                default:
                    break;
            }
        }

        public void Dispose() {
            // [nothing to dispose]
        }

    }
}
