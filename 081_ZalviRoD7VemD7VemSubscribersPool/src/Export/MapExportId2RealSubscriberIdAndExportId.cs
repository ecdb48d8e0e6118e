/*
 * Keeps a lock-guarded map from an export id key to the pair of real subscriber id and real export
 * id, and drops an entry when Helpers raises ExportDeleted for that pair. The constructor
 * subscribes to the static event, so an instance stays reachable from Helpers until Dispose
 * unsubscribes it. Reads, writes and removals all lock the instance; the event handler finds the
 * key by value and removes it under that same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    internal class MapExportId2RealSubscriberIdAndExportId : IDisposable
    {
        private Boolean disposed = false;

        private Dictionary<int, RealSubscriberIdAndExportId> _mapExportId2RealSubscriberIdAndExportID = new Dictionary<int, RealSubscriberIdAndExportId>();

        public MapExportId2RealSubscriberIdAndExportId()
        {
            Helpers.ExportDeleted += new ExportDeletedEventHandler(Helpers_ExportDeleted);
        }

        /// <summary>
        /// Runs on whatever thread called Helpers.DeleteExportId; every exception is swallowed so a
        /// failing lookup cannot break the deletion that raised the event.
        /// </summary>
        void Helpers_ExportDeleted(object sender, ExportDeletedEventArgs e)
        {
            try
            {
                lock (this)
                {
                    // If several keys map to the same pair, only the first one found by the scan
                    // is removed.
                    int? exportId = findExportIdFromRealSubscriberIdAndExportId(e.RealSubscriberId, e.RealExportId);
                    if (exportId.HasValue)
                        Remove(exportId.Value);
                }
            }
            catch (Exception)
            {
            }
        }

        public RealSubscriberIdAndExportId this[int key]
        {
            get
            {
                lock (this)
                {
                    // An unknown key makes the Dictionary indexer throw KeyNotFoundException; use
                    // TryGetValue when the key may be absent.
                    return _mapExportId2RealSubscriberIdAndExportID[key];
                }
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
            lock (this)
            {
                return _mapExportId2RealSubscriberIdAndExportID.TryGetValue(key, out value);
            }
        }

        public void Remove(int key)
        {
            lock (this)
            {
                _mapExportId2RealSubscriberIdAndExportID.Remove(key);
            }
        }

        /// <summary>
        /// Takes no lock of its own and relies on the caller holding it; Count() and First() each
        /// enumerate the filtered sequence.
        /// </summary>
        private int? findExportIdFromRealSubscriberIdAndExportId(String realSubscriberId, int realExportId)
        {
            var result = _mapExportId2RealSubscriberIdAndExportID.Where((KeyValuePair<int, RealSubscriberIdAndExportId> data) =>
            {
                return data.Value.RealSubscriberId == realSubscriberId && data.Value.RealExportId == realExportId;
            });
            if (result.Count() > 0)
                return result.First().Key;
            return null;
        }

        public void Dispose()
        {
            // The flag turns a second Dispose into a no-op.
            if (!disposed)
            {
                Helpers.ExportDeleted -= new ExportDeletedEventHandler(Helpers_ExportDeleted);
                disposed = true;
            }
        }
    }
}
