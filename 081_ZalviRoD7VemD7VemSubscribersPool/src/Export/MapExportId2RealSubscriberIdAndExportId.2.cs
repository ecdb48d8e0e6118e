/*
 * Keeps a lock-protected map from an export id to the real subscriber id and real export id behind
 * it, and drops an entry by itself when Helpers raises ExportDeleted for that real pair. The
 * constructor subscribes to that static event and Dispose unsubscribes, so an instance stays
 * reachable from the event until Dispose is called. Every public member and the event handler lock
 * on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using ZalviRo.ggotools;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    class MapExportId2RealSubscriberIdAndExportId :IDisposable
    {
        private bool disposed = false;

        #region Private Data
        /// <summary>
        /// Keyed by export id; the value carries the real subscriber id and real export id that the
        /// key stands for.
        /// </summary>
        Dictionary<int, RealSubscriberIdAndExportId> _mapExportId2RealSubscriberIdAndExportID =
            new Dictionary<int, RealSubscriberIdAndExportId>();
        #endregion Private Data

        #region Constructors
        public MapExportId2RealSubscriberIdAndExportId()
        {
            // The handler is attached to a static event, so this instance stays referenced by
            // Helpers until Dispose detaches it.
            Helpers.ExportDeleted += new ExportDeletedEventHandler(Helpers_ExportDeleted);
        }
        #endregion Constructors

        #region Event Handlers
        /// <summary>
        /// Exceptions are swallowed, so a failure here never reaches the code in
        /// Helpers.DeleteExportId that raised the event.
        /// </summary>
        void Helpers_ExportDeleted(object sender, ExportDeletedEventArgs e)
        {
            try
            {
                // The search runs inside the lock because
                // findExportIdFromRealSubscriberIdAndExportId takes no lock of its own; Remove
                // locks again, which is allowed because Monitor locks are reentrant on the same
                // thread.
                lock (this)
                {
                    int? key = findExportIdFromRealSubscriberIdAndExportId(e.RealSubscriberId, e.RealExportId);
                    if (key != null)
                        Remove(key.Value);
                }
            }
            catch (Exception) { }
        }
        #endregion Event Handlers

        #region Public
        public RealSubscriberIdAndExportId this[int key]
        {
            get
            {
                RealSubscriberIdAndExportId v;
                lock (this)
                {
                    // A missing key makes the Dictionary indexer throw KeyNotFoundException; use
                    // TryGetValue when the key may be absent.
                    v = _mapExportId2RealSubscriberIdAndExportID[key];
                }
                return v;
            }
            set
            {
                lock (this)
                {
                    _mapExportId2RealSubscriberIdAndExportID[key] = value;
                }
            }
        }

        public bool TryGetValue(int key, out RealSubscriberIdAndExportId value)
        {
            bool ret;
            lock (this)
            {
                ret = _mapExportId2RealSubscriberIdAndExportID.TryGetValue(key, out value);
            }
            return ret;
        }

        public void Remove(int key)
        {
            lock (this)
            {
                _mapExportId2RealSubscriberIdAndExportID.Remove(key);
            }
        }
        #endregion Public

        #region Private
        /// <summary>
        /// Linear scan over all entries; if several export ids map to the same real pair, only the
        /// first found is returned and removed per event. The caller must hold the lock.
        /// </summary>
        int? findExportIdFromRealSubscriberIdAndExportId(string realSubscriberId, int realExportId)
        {
            var found = from data in _mapExportId2RealSubscriberIdAndExportID
                        where data.Value.RealSubscriberId == realSubscriberId && data.Value.RealExportId == realExportId
                        select data;
            if (found.Count() > 0)
                return found.First().Key;
            else
                return null;
        }
        #endregion Private

        #region IDisposable Members

        public void Dispose()
        {
            if (!disposed)
            {
                // A new delegate for the same target and method compares equal, so this detaches
                // the handler added in the constructor; the disposed flag makes later calls do
                // nothing.
                Helpers.ExportDeleted -= new ExportDeletedEventHandler(Helpers_ExportDeleted);
                disposed = true;
            }
        }

        #endregion
    }
}
