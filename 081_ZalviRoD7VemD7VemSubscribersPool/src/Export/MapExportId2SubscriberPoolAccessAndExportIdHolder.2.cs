/*
 * Holds one SubscriberPoolAccessAndExportIdHolder per export id, with each dictionary access
 * locked on the instance. Setting an entry also records its real subscriber id and real export id
 * in a static map shared by every instance. That map loses an entry only when Helpers reports the
 * real export deleted, so GetRealSubscriberIdAndExportIdFromNotDeletedExports still answers after
 * the holder itself has been removed here. Deleted holders, those with a DeletedTime, stay in this
 * map until CleanupOldDeleted drops the ones deleted more than an hour ago. Dispose, also run by
 * the finalizer, disposes and removes every holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using ZalviRo.ggotools;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    class MapExportId2SubscriberPoolAccessAndExportIdHolder : IDisposable
    {
        /// <summary>
        /// Runs Dispose on the finalizer thread, which takes the instance lock and disposes every
        /// remaining holder.
        /// </summary>
        ~MapExportId2SubscriberPoolAccessAndExportIdHolder()
        {
            Dispose();
        }

        /// <summary>
        /// Static, so it is shared by all instances; it subscribes to Helpers.ExportDeleted when
        /// created and is not disposed anywhere in this class.
        /// </summary>
        private static MapExportId2RealSubscriberIdAndExportId _mapNotDeletedExports =
                new MapExportId2RealSubscriberIdAndExportId();

        #region Private Data
        Dictionary<int, SubscriberPoolAccessAndExportIdHolder> _mapExportId2SubscriberPoolAccessAndExportIdInfo =
                    new Dictionary<int, SubscriberPoolAccessAndExportIdHolder>();
        #endregion Private Data

        #region Constructors
        public MapExportId2SubscriberPoolAccessAndExportIdHolder() { }
        #endregion Constructors

        #region Public
        /// <summary>
        /// Removes holders whose DeletedTime is more than 60 minutes old without disposing them;
        /// Delete and DeleteEx have already released their pool access. Example: run at 10:30, the
        /// threshold is 9:30, so a holder deleted at 9:15 is removed and one deleted at 9:45 stays.
        /// </summary>
        public void CleanupOldDeleted()
        {
            DateTime now = DateTime.Now;

            DateTime deletedCleanupThreshold = now.AddMinutes(-60);

            lock (this)
            {
                // Keys are gathered first because removing from a Dictionary while enumerating it
                // throws InvalidOperationException.
                List<int> canDelete = new List<int>();

                foreach (var deleted in _mapExportId2SubscriberPoolAccessAndExportIdInfo)
                {
                    // Holders with a null DeletedTime were never deleted and are always kept.
                    if (deleted.Value.DeletedTime != null && deleted.Value.DeletedTime < deletedCleanupThreshold)
                        canDelete.Add(deleted.Key);
                }

                foreach (int id in canDelete)
                {
                    _mapExportId2SubscriberPoolAccessAndExportIdInfo.Remove(id);
                }
            }
        }

        /// <summary>
        /// When the id is missing, this either throws ExportIdNotFound or, with throwIfNotFound
        /// false, returns null.
        /// </summary>
        public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int id,
                                                                    bool throwIfNotFound)
        {
            SubscriberPoolAccessAndExportIdHolder ret;
            lock (this)
            {
                ret = null;
                if (!_mapExportId2SubscriberPoolAccessAndExportIdInfo.TryGetValue(id, out ret))
                {
                    if (throwIfNotFound)
                        d7vemSPException.ThrowExportIdNotFound(id);
                }
            }
            return ret;
        }

        public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int id)
        {
            return GetSubscriberPoolAccessAndExportIdInfo(id, true);
        }

        /// <summary>
        /// The entry is removed only when bDispose is true and the id was found; with bDispose
        /// false the map is left unchanged, and the call can only throw for a missing id.
        /// </summary>
        public void DeleteSubscriberPoolAccessAndExportIdInfo(bool bDispose, int id, bool throwIfNotFound)
        {
            lock (this)
            {
                SubscriberPoolAccessAndExportIdHolder info = null;
                if (!_mapExportId2SubscriberPoolAccessAndExportIdInfo.TryGetValue(id, out info))
                {
                    if (throwIfNotFound)
                        d7vemSPException.ThrowExportIdNotFound(id);
                }
                if (bDispose && info != null)
                {
                    info.Dispose();
                    _mapExportId2SubscriberPoolAccessAndExportIdInfo.Remove(id);
                }
            }
        }

        public void DeleteSubscriberPoolAccessAndExportIdInfo(bool bDispose, int id)
        {
            DeleteSubscriberPoolAccessAndExportIdInfo(bDispose, id, true);
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an unknown key, unlike
        /// GetSubscriberPoolAccessAndExportIdInfo.
        /// </summary>
        public SubscriberPoolAccessAndExportIdHolder this[int key]
        {
            get
            {
                SubscriberPoolAccessAndExportIdHolder v;
                lock (this)
                {
                    v = _mapExportId2SubscriberPoolAccessAndExportIdInfo[key];
                }
                return v;
            }
            set
            {
                // Written before this map and outside this lock, since the static map locks
                // itself. value must still have its export id and pool access, otherwise
                // RealExportId or the RealSubscriberId access throws before either map changes.
                _mapNotDeletedExports[key] = new RealSubscriberIdAndExportId
                                            {
                                                RealExportId = value.RealExportId,
                                                RealSubscriberId = value.SubscribersPoolAccess.RealSubscriberId
                                            };
                lock (this)
                {
                    _mapExportId2SubscriberPoolAccessAndExportIdInfo[key] = value;
                }
            }
        }        

        /// <summary>
        /// With throwIfNotFound false, a missing id returns null instead of throwing.
        /// </summary>
        public RealSubscriberIdAndExportId GetRealSubscriberIdAndExportIdFromNotDeletedExports(int exportId, bool throwIfNotFound)
        {
            RealSubscriberIdAndExportId ret;
            if (!_mapNotDeletedExports.TryGetValue(exportId, out ret))
            {
                if (throwIfNotFound)
                    d7vemSPException.ThrowExportIdNotFound(exportId);
                else
                    ret = null;
            }

            return ret;
        }

        public RealSubscriberIdAndExportId GetRealSubscriberIdAndExportIdFromNotDeletedExports(int exportId)
        {
            return GetRealSubscriberIdAndExportIdFromNotDeletedExports(exportId, true);
        }

        /// <summary>
        /// Returns an int array boxed as object, ordered as the dictionary enumerates. Example:
        /// keys 5 and 7 with 7's holder deleted give {5, -7} when returnNegativeDeletedExportId is
        /// true and {5, 7} when it is false.
        /// </summary>
        public Object BrowseExportItems(bool returnNegativeDeletedExportId)
        {
            lock (this)
            {
                if (!returnNegativeDeletedExportId)
                    return _mapExportId2SubscriberPoolAccessAndExportIdInfo.Keys.ToArray();
                else
                {
                    List<int> ret = new List<int>();
                    foreach (KeyValuePair<int, SubscriberPoolAccessAndExportIdHolder> id in _mapExportId2SubscriberPoolAccessAndExportIdInfo)
                    {
                        if (id.Value.ExportIdIsNull())
                            ret.Add(-id.Key);
                        else
                            ret.Add(id.Key);
                    }
                    return ret.ToArray();
                }
            }
        }
        #endregion Public

        #region IDisposable Members

        public void Dispose()
        {
            lock (this)
            {
                // Iterates over a copy of the keys because each delete removes its entry; a
                // failing holder is skipped, so the rest are still disposed. The static map is
                // left untouched.
                foreach (int id in _mapExportId2SubscriberPoolAccessAndExportIdInfo.Keys.ToList())
                {
                    try
                    {
                        DeleteSubscriberPoolAccessAndExportIdInfo(true, id);
                    }
                    catch (Exception) { };
                }
                _mapExportId2SubscriberPoolAccessAndExportIdInfo.Clear();
            }
        }

        #endregion
    }
}
