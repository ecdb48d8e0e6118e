/*
 * Tracks the holders of live exports by an export id key and mirrors every key assigned through
 * the indexer into a static map of real subscriber id and real export id that is shared by all
 * instances. The static map is emptied only through the ExportDeleted event. The per-instance map
 * is pruned by DeleteSubscriberPoolAccessAndExportIdInfo, CleanupOldDeleted and Dispose. A key can
 * therefore still resolve to its real ids after its holder is gone. Instance operations lock the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;


namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    /// <summary>
    /// The subscriber id and export id as known to the D7VEM office itself.
    /// </summary>
    class RealSubscriberIdAndExportId
    {
        public string RealSubscriberId { get; set; }

        public int RealExportId { get; set; }
    }

    internal class MapExportId2SubscriberPoolAccessAndExportIdHolder : IDisposable
    {
        /// <summary>
        /// Static, so every instance writes to it and none disposes it; its constructor hooks
        /// Helpers.ExportDeleted once for the process.
        /// </summary>
        private static MapExportId2RealSubscriberIdAndExportId _mapNotDeletedExports = new MapExportId2RealSubscriberIdAndExportId();

        /// <summary>
        /// The finalizer runs Dispose, which disposes every holder still in the map.
        /// </summary>
        ~MapExportId2SubscriberPoolAccessAndExportIdHolder()
        {
            Dispose();
        }

        private Dictionary<int, SubscriberPoolAccessAndExportIdHolder> _mapExportId2SubscriberPoolAccessAndExportIdInfo = new Dictionary<int, SubscriberPoolAccessAndExportIdHolder>();

        public  MapExportId2SubscriberPoolAccessAndExportIdHolder()
        {
        }

        /// <summary>
        /// Forgets holders deleted more than 60 minutes ago. Example: at 10:30 the cutoff is 09:30;
        /// a holder deleted at 09:29 is removed, one deleted at 09:30 stays, and one with no
        /// DeletedTime always stays. Keys are collected first because removing from a Dictionary
        /// while enumerating it throws.
        /// </summary>
        public void CleanupOldDeleted()
        {
            DateTime now = DateTime.Now;
            DateTime deleteIfOlder = now.AddMinutes(-60);
            lock (this)
            {
                List<int> idsToDelete = new List<int>();
                foreach (var kv in _mapExportId2SubscriberPoolAccessAndExportIdInfo)
                {
                    DateTime? deletedTime = kv.Value.DeletedTime;
                    if (!deletedTime.HasValue || deletedTime.Value >= deleteIfOlder)
                        continue;
                    idsToDelete.Add(kv.Key);
                }
                foreach (var id in idsToDelete)
                {
                    _mapExportId2SubscriberPoolAccessAndExportIdInfo.Remove(id);
                }
            }
        }

        /// <summary>
        /// With throwIfNotFound false, an unknown id returns null instead of throwing.
        /// </summary>
        public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int id, bool throwIfNotFound)
        {
            lock (this)
            {
                SubscriberPoolAccessAndExportIdHolder subscriberPoolAccessAndExportIdInfo = null;
                if (!_mapExportId2SubscriberPoolAccessAndExportIdInfo.TryGetValue(id, out subscriberPoolAccessAndExportIdInfo))
                {
                    if (throwIfNotFound)
                        d7vemSPException.ThrowExportIdNotFound(id);
                }
                return subscriberPoolAccessAndExportIdInfo;
            }
        }

        public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int id)
        {
            return GetSubscriberPoolAccessAndExportIdInfo(id, true);
        }

        /// <summary>
        /// The entry is disposed and removed only when bDispose is true; with false the call only
        /// checks that the id exists. Neither case touches the static map.
        /// </summary>
        public void DeleteSubscriberPoolAccessAndExportIdInfo(Boolean bDispose, int id, Boolean throwIfNotFound)
        {
            lock (this)
            {
                SubscriberPoolAccessAndExportIdHolder subscriberPoolAccessAndExportIdInfo = null;
                if (!_mapExportId2SubscriberPoolAccessAndExportIdInfo.TryGetValue(id, out subscriberPoolAccessAndExportIdInfo))
                {
                    if (throwIfNotFound)
                        d7vemSPException.ThrowExportIdNotFound(id);
                }
                if (bDispose && subscriberPoolAccessAndExportIdInfo != null)
                {
                    subscriberPoolAccessAndExportIdInfo.Dispose();
                    _mapExportId2SubscriberPoolAccessAndExportIdInfo.Remove(id);
                }
            }
        }

        public void DeleteSubscriberPoolAccessAndExportIdInfo(Boolean bDispose, int id)
        {
            DeleteSubscriberPoolAccessAndExportIdInfo(bDispose, id, true);
        }

        

        public SubscriberPoolAccessAndExportIdHolder this[int key]
        {
            get
            {
                lock (this)
                {
                    return _mapExportId2SubscriberPoolAccessAndExportIdInfo[key];
                }
            }
            set
            {
                // Reads value.RealExportId, which throws when the holder's export id is already
                // null, and then the access's subscriber id; if either throws, neither map
                // changes. The static map is written under its own lock, outside this instance's
                // lock.
                _mapNotDeletedExports[key] = new RealSubscriberIdAndExportId() { RealExportId = value.RealExportId, RealSubscriberId = value.SubscribersPoolAccess.RealSubscriberId };
                lock (this)
                {
                    _mapExportId2SubscriberPoolAccessAndExportIdInfo[key] = value;
                }
            }
        }

        /// <summary>
        /// Looks only in the static map, so it answers for keys set by any instance, including keys
        /// whose holder was removed, until an ExportDeleted event for that pair clears them.
        /// </summary>
        public RealSubscriberIdAndExportId GetRealSubscriberIdAndExportIdFromNotDeletedExports(int exportId, Boolean throwIfNotFound)
        {
            RealSubscriberIdAndExportId realSubscriberIdAndExportId;
            if (!_mapNotDeletedExports.TryGetValue(exportId, out realSubscriberIdAndExportId))
            {
                if (throwIfNotFound)
                    d7vemSPException.ThrowExportIdNotFound(exportId);
                else
                    realSubscriberIdAndExportId = null;
            }
            return realSubscriberIdAndExportId;
        }

        public RealSubscriberIdAndExportId GetRealSubscriberIdAndExportIdFromNotDeletedExports(int exportId)
        {
            return GetRealSubscriberIdAndExportIdFromNotDeletedExports(exportId, true);
        }

        /// <summary>
        /// Returns an int array typed as object. With true, a key whose holder has a null export id
        /// comes back negated, e.g. key 7 becomes -7.
        /// </summary>
        public object BrowseExportItems(Boolean returnNegativeDeletedExportId)
        {
            lock (this)
            {
                if (!returnNegativeDeletedExportId)
                    return _mapExportId2SubscriberPoolAccessAndExportIdInfo.Keys.ToArray();
                else
                {
                    List<int> list = new List<int>();
                    foreach (var item in _mapExportId2SubscriberPoolAccessAndExportIdInfo)
                    {
                        if (item.Value.ExportIdIsNull())
                            list.Add(-item.Key);
                        else
                            list.Add(item.Key);
                    }
                    return list.ToArray();
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                // Iterates over a copy of the keys because each call removes its entry; the nested
                // lock is re-entrant. A holder that fails to dispose is skipped so the rest are
                // still disposed.
                foreach (int id in _mapExportId2SubscriberPoolAccessAndExportIdInfo.Keys.ToList())
                {
                    try
                    {
                        DeleteSubscriberPoolAccessAndExportIdInfo(true, id);
                    }
                    catch (Exception)
                    {
                    }
                }
                _mapExportId2SubscriberPoolAccessAndExportIdInfo.Clear();
            }
        }
    }
}
