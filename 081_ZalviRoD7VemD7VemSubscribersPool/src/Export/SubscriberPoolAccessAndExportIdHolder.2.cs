/*
 * Ties one real export id to the SubscribersPoolAccess it was created through and tracks its
 * deletion. Delete and DeleteEx first remove the export on the D7VEM side, then clear the export
 * id, stamp DeletedTime and release the access. EndExport and Dispose release only the access.
 * Once the export is deleted, RealExportId throws and SubscribersPoolAccess returns null, so
 * callers check ExportIdIsNull first. Most members lock on the instance.
 */
using System;
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using ZalviRo.ggotools;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
using D7VEMLib;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    class SubscriberPoolAccessAndExportIdHolder : IDisposable
    {
        /// <summary>
        /// Null while the export is live; set by Delete and DeleteEx, and used by the owning map's
        /// CleanupOldDeleted to age out entries.
        /// </summary>
        public DateTime? DeletedTime { get; set; }
        private SubscribersPoolAccess _subscribersPoolAccess;

        #region Properties
        public SubscribersPoolAccess SubscribersPoolAccess
        {
            get
            {
                SubscribersPoolAccess ret;
                lock (this)
                {
                    ret = _subscribersPoolAccess;
                }
                return ret;
            }
        }

        public int RealExportId
        {
            get
            {
                int ret;
                lock (this)
                {
                    // After Delete or DeleteEx this throws d7vemSPException with ExportIdIsNull
                    // instead of returning a value.
                    if (_realExportId == null)
                    {
                        d7vemSPException.ThrowExportIdIsNull();
                    }
                    ret = _realExportId.Value;
                }
                return ret;
            }
        }
        #endregion Properties

        #region Private Data
        private int? _realExportId = null;
        #endregion Private Data

        #region Constructors

        /// <summary>
        /// Releases the pool access on the finalizer thread if it is still held.
        /// </summary>
        ~SubscriberPoolAccessAndExportIdHolder()
        {
            Dispose();
        }

        public SubscriberPoolAccessAndExportIdHolder(int exportId,
                                                    SubscribersPoolAccess subscribersPoolAccess)
        {
            _realExportId = exportId;
            _subscribersPoolAccess = subscribersPoolAccess;
        }

        /// <summary>
        /// Errors from Dispose are ignored and the field is always nulled, so later calls do
        /// nothing. The callers here hold the lock, except EndExport.
        /// </summary>
        private void releaseSubscribersPoolAccess()
        {
            try
            {
                if (_subscribersPoolAccess != null)
                    _subscribersPoolAccess.Dispose();
            }
            catch (System.Exception) { }
            _subscribersPoolAccess = null;
        }

        /// <summary>
        /// Unlike releaseSubscribersPoolAccess, this keeps the field set and lets Dispose errors
        /// propagate to the caller.
        /// </summary>
        private void shareSubscriberWithOthers()
        {
            try
            {
                if (_subscribersPoolAccess != null)
                    _subscribersPoolAccess.Dispose();
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion Constructors

        #region Public
        /// <summary>
        /// Goes through Helpers.DeleteExportId, which also raises ExportDeleted; that removes the
        /// pair from the static not-deleted map.
        /// </summary>
        public static void DeleteEx(string realSubscriberId, int realExportId, bool purgeTempFiles)
        {
            Helpers.DeleteExportId(realSubscriberId, realExportId, purgeTempFiles);
        }

        public void ShareSubscriberWithOthers()
        {
            lock (this)
            {
                shareSubscriberWithOthers();
            }
        }

        /// <summary>
        /// If the D7VEM deletion throws, the exception propagates before the id is cleared, so the
        /// holder still looks live. If the id is already null, only DeletedTime is restamped and
        /// the access released.
        /// </summary>
        public void DeleteEx(bool purgeTempFiles)
        {
            lock (this)
            {
                try
                {
                    if (_realExportId != null)
                        DeleteEx(SubscribersPoolAccess.RealSubscriberId, _realExportId.Value, purgeTempFiles);
                }
                catch (Exception) { throw; }
                _realExportId = null;
                DeletedTime = DateTime.Now;
                releaseSubscribersPoolAccess();
            }
        }

        public bool ExportIdIsNull()
        {
            return _realExportId == null;
        }

        /// <summary>
        /// Deletes through the export manager directly, with no purge flag and without raising
        /// ExportDeleted, so the static not-deleted map keeps this export's entry.
        /// </summary>
        public void Delete()
        {
            lock (this)
            {
                try
                {
                    if (_realExportId != null)
                    {
                        using (ggotools.InteropServices.AutoReleaseComObjects ACO = new ggotools.InteropServices.AutoReleaseComObjects())
                        {
                            IVEMOffice pVEMOffice = Helpers.GetVemOffice();
                            ACO.Insert(0, pVEMOffice);
                            IVEMExportManager pVEMExportManager = pVEMOffice.Enter(SubscribersPoolAccess.RealSubscriberId);
                            ACO.Insert(0, pVEMExportManager);
                            pVEMExportManager.Delete(_realExportId.Value);
                        }
                    }
                }
                catch (Exception) { throw; }
                _realExportId = null;
                DeletedTime = DateTime.Now;
                releaseSubscribersPoolAccess();
            }
        }
        /// <summary>
        /// Releases the access without locking and without clearing the export id or setting
        /// DeletedTime, so CleanupOldDeleted never removes this holder.
        /// </summary>
        public void EndExport()
        {
            releaseSubscribersPoolAccess();
        }
        #endregion Public

        #region IDisposable Members

        public void Dispose()
        {
            lock (this)
            {
                releaseSubscribersPoolAccess();
            }
        }

        #endregion
    }
}
