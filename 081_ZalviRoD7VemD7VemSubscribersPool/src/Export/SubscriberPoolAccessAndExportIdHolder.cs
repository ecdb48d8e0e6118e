/*
 * Couples one export id in the D7VEM office with the SubscribersPoolAccess that holds a pool slot
 * and a real subscriber id for it. Delete and DeleteEx remove the export through the office, set
 * the export id to null, stamp DeletedTime and give the slot back. EndExport and Dispose give the
 * slot back but keep the export id. After the access is released, SubscribersPoolAccess returns
 * null.
 */
using System;
using D7VEMLib;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;

namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    internal class SubscriberPoolAccessAndExportIdHolder : IDisposable
    {
        /// <summary>
        /// Null once the export has been deleted; RealExportId then throws and ExportIdIsNull
        /// returns true.
        /// </summary>
        int? _realExportId;

        SubscribersPoolAccess _subscribersPoolAccess;
        public SubscribersPoolAccess SubscribersPoolAccess
        {
            get
            {
                lock (this)
                {
                    return _subscribersPoolAccess;
                }
            }
        }

        /// <summary>
        /// Set on deletion; CleanupOldDeleted uses it to age holders out.
        /// </summary>
        public DateTime? DeletedTime { get; set; }

        public int RealExportId
        {
            get
            {
                lock (this)
                {
                    if (!_realExportId.HasValue)
                        d7vemSPException.ThrowExportIdIsNull();
                    return _realExportId.Value;
                }
            }
        }

        ~SubscriberPoolAccessAndExportIdHolder()
        {
            Dispose();
        }

        public SubscriberPoolAccessAndExportIdHolder(int exportId, SubscribersPoolAccess subscribersPoolAccess)
        {
            _realExportId = exportId;
            _subscribersPoolAccess = subscribersPoolAccess;
        }

        /// <summary>
        /// Disposing the access pushes its subscriber back onto the idle list and releases a
        /// semaphore slot. Errors are swallowed and the field is cleared regardless, so later calls
        /// do nothing.
        /// </summary>
        private void releaseSubscribersPoolAccess()
        {
            try
            {
                if (_subscribersPoolAccess != null)
                    _subscribersPoolAccess.Dispose();
            }
            catch (Exception)
            {
            }
            _subscribersPoolAccess = null;
        }

        /// <summary>
        /// Unlike releaseSubscribersPoolAccess, this rethrows and leaves the field set, so
        /// SubscribersPoolAccess still returns the disposed access; calling it again is harmless
        /// because that access has already given up its slot.
        /// </summary>
        private void shareSubscriberWithOthers()
        {
            try
            {
                if (_subscribersPoolAccess != null)
                    _subscribersPoolAccess.Dispose();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Goes through Helpers.DeleteExportId, which also raises ExportDeleted so the static map
        /// of not-deleted exports drops this pair.
        /// </summary>
        public static void DeleteEx(string realSubscriberId, int realExportId, Boolean purgeTempFiles)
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
        /// If the office call throws, the export id, DeletedTime and the pool access stay as they
        /// were.
        /// </summary>
        public void DeleteEx(Boolean purgeTempFiles)
        {
            lock (this)
            {
                try
                {
                    // Runs before releaseSubscribersPoolAccess, because the subscriber id is read
                    // from the access that is released afterwards.
                    if (_realExportId.HasValue)
                        DeleteEx(SubscribersPoolAccess.RealSubscriberId, _realExportId.Value, purgeTempFiles);
                }
                catch (Exception)
                {
                    throw;
                }
                _realExportId = null;
                DeletedTime = DateTime.Now;
                releaseSubscribersPoolAccess();
            }
        }

        public bool ExportIdIsNull()
        {
            return !_realExportId.HasValue;
        }

        /// <summary>
        /// Calls IVEMExportManager.Delete directly and raises no ExportDeleted event, so the static
        /// map keeps its entry for this export.
        /// </summary>
        public void Delete()
        {
            lock (this)
            {
                try
                {
                    if (_realExportId.HasValue)
                    {
                        using (AutoReleaseComObjects autoRelease = new AutoReleaseComObjects())
                        {
                            IVEMOffice office = Helpers.GetVemOffice();
                            autoRelease.Insert(0, office);
                            IVEMExportManager exportManager = office.Enter(SubscribersPoolAccess.RealSubscriberId);
                            autoRelease.Insert(0, exportManager);
                            exportManager.Delete(_realExportId.Value);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                _realExportId = null;
                DeletedTime = DateTime.Now;
                releaseSubscribersPoolAccess();
            }
        }

        /// <summary>
        /// Takes no lock, unlike Dispose.
        /// </summary>
        public void EndExport()
        {
            releaseSubscribersPoolAccess();
        }

        public void Dispose()
        {
            lock (this)
            {
                releaseSubscribersPoolAccess();
            }
        }
    }
}
