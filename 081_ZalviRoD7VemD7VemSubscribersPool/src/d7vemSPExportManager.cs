namespace ZalviRo.D7Vem.D7VemSubscribersPool {
    using System;
    using System.Runtime.CompilerServices;
    using D7VEMLib;
    using ZalviRo.dordelix.InteropServices;
    using ZalviRo.Data;
    using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
    using ZalviRo.D7Vem.D7VemSubscribersPool.Export;

    // Shared exports (and export items) are fully equivalent to non-shared exports (and export items).
    // We identify export items with their ID (int).
    // We create an export item via d7vemSPExportManager.PrepareNewExport and give the relevant documentation there.

    internal class d7vemSPExportManager : VEMExportManager, IVEMExportManager2, IDisposable {
        internal string SubscriberId { get; set; }
        internal string ConnectionId { get; set; }
        private static IdManager _idManager = new ZalviRo.Data.IdManager();
        private static object _nextIDSyncObj = new object();
        private static int getNextId() {
            lock (_nextIDSyncObj) {
                // A fixed offset is added to every generated ID; for example, NextId() returning 7
                // gives exposed ID 10007. The generator is static, so this lock covers
                // PrepareNewExport on all managers.
                return _idManager.NextId() + 10000;
            }
        }
        public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int exportId, bool throwIfNotFound) {
            // lock should not be necessary - contiainer object _mapExportId2SubscriberPoolAccessAndExportIdInfo checks this
            return this._mapExportId2SubscriberPoolAccessAndExportIdInfo.GetSubscriberPoolAccessAndExportIdInfo(exportId, throwIfNotFound);
        }
        public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int exportId) {
            // lock should not be necessary - contiainer object _mapExportId2SubscriberPoolAccessAndExportIdInfo checks this
            return this.GetSubscriberPoolAccessAndExportIdInfo(exportId, true);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~d7vemSPExportManager() {
            Dispose();
        }

        /// <summary>
        /// Keyed by exposed export ID, with one map per manager.
        /// </summary>
        MapExportId2SubscriberPoolAccessAndExportIdHolder _mapExportId2SubscriberPoolAccessAndExportIdInfo = new MapExportId2SubscriberPoolAccessAndExportIdHolder();

        public d7vemSPExportManager(string subscriberId) {
            this.SubscriberId = subscriberId;
        }
        public d7vemSPExportManager(string subscriberId, string connectionId) {
            this.SubscriberId = subscriberId;
            this.ConnectionId = connectionId;
        }

        /// <summary>
        /// The lock serializes EndExport on this manager. The real export is ended first, then only
        /// the live mapping is removed, and the real export stays until DeleteEx.
        /// </summary>
        internal void EndExport(int exportId) {
            lock (this) {
                SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = this.GetSubscriberPoolAccessAndExportIdInfo(exportId);

                // We need not call EndExport HERE because our clients will/can. However, we do this here, because...
                // a) we need this, at least in d7vemSPExportManager.Delete below
                // b) we need this for export.ExportPDF("title=\"gg()!$%&(\"; Linefeed=\"hallo\\r\\nwelt\";") which currently hangs in ExportPDF...
                spAndEIdHolder.EndExport();
                // We used to pass this info only to d7vemSPExportItem, which in turn called this.EndExport However, this doesn't take ceac exports into account...

                // remove our local ids only, but delete from d7Vem only in d7vemSPExportManager.Delete
                this._mapExportId2SubscriberPoolAccessAndExportIdInfo.DeleteSubscriberPoolAccessAndExportIdInfo(true, exportId);
            }
        }
        public void BrowseExportItems(ref object ret) {
            // lock should not be necessary - contiainer object _mapExportId2SubscriberPoolAccessAndExportIdInfo checks this
            ret = this._mapExportId2SubscriberPoolAccessAndExportIdInfo.BrowseExportItems(false);
        }
        public string ConnectionID() {
            return this.ConnectionId;
        }
        /// <summary>
        /// Delete always purges temp files.
        /// </summary>
        public void Delete(int ID) {
            this.DeleteEx(ID, true);
        }
        public void DeleteEx(int ID, bool bPurgeTempFiles) {
            // If this fails, we log the exception and pass it on to the caller.

            Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this.SubscriberId, new Nullable<int>(ID)) + "DeleteEx: bPurgeTempFiles=" + bPurgeTempFiles.ToString());
            // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            try {
                // Passing false lets a missing live mapping come back as null, so the branches
                // below handle it.
                SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = this.GetSubscriberPoolAccessAndExportIdInfo(ID, false);

                // Source: Subscribed in virtual pool
                // Exports:
                // _______ Prepared (coming as response to FILE_FormatExport_PrepareNewExport from the caller)
                // _______ Started (after calling ...Export_ExportPDF, ...Export_ExportHTML or ...Export_ExportOutputFormat)
                // _______ Finished (when this function is called)
                //
                // Options:
                // ________ A: The subscriber has been destructed already: We (being destructed right now ourselves) hold the last references to the true ExportIdHolder objects
                // ________ B: The subscriber has been destructed already AND exports have been prepared at all (spAndEIdHolder == null)
                // ________ C: The subscriber has been destructed BUT the export is still known (spAndEIdHolder exists) (the subscriber is not yet destructed (but being destructed).
                if (spAndEIdHolder == null) {
                    // D7Vem subscriber object is gone already (option A)
                    // Therefore the export should be, too
                    RealSubscriberIdAndExportId subIdExpId = this._mapExportId2SubscriberPoolAccessAndExportIdInfo.GetRealSubscriberIdAndExportIdFromNotDeletedExports(ID, false /* don't throw */);
                    // Reached when the live mapping is gone, as after EndExport. The real export
                    // is then deleted by its real IDs. An ID known to neither lookup throws
                    // ExportIdNotFound, which is logged and rethrown below.
                    if (subIdExpId != null) {
                        // But this function must do the cleanup instead (option B)
                        SubscriberPoolAccessAndExportIdHolder.DeleteEx(subIdExpId.RealSubscriberId, subIdExpId.RealExportId, bPurgeTempFiles);
                    }
                    else {
                        d7vemSPException.ThrowExportIdNotFound(ID);
                    }
                }
                else {
                    // Normal situation: Delete and cleanup all Exports (option C)
                    // Note: Called as exposure result for d7vemSubscriberInterfaceWrapper.vem_deleteexports.
                    // d7vemSubscriberInterfaceWrapper.vem_deleteexports is called by the context menu item
                    // "Delete Export Temp-Files" item in d7vemSM5.ExportsWindow.ContextMenu (Temp-file explorer window on LEO)
                    spAndEIdHolder.DeleteEx(bPurgeTempFiles);
                }
                // else: caller calls FILE_UserLogoff which calls Office.UnsubscribeEx which
                // cleans up after us (the export was not yet deleted, but the user logged off)

                Helpers.CleanupReturnedCOMInterfaces(); // good because clients callingExport.Delete frequently cause this exception (and nobody calls Dispose on the ExportItems)
                Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this.SubscriberId, new Nullable<int>(ID)) + "DeleteEx succeeded");
            }
            catch (System.Exception e) {
                Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(this.SubscriberId) + "DeleteEx FAILED: exception:" + Environment.NewLine +
                    ZalviRo.Core.ExceptionBase.GetMessage(true, e)
                    );
                throw;
            }
        }
        /// <summary>
        /// Creates a new wrapper on every call, so several wrappers may refer to the same ID. Each
        /// wrapper holds this manager.
        /// </summary>
        public VEMExportItem Enter(int ID) {
            try {
                // here it also checks whether we know ID
                SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = this.GetSubscriberPoolAccessAndExportIdInfo(ID);

                // ~~~~~~
                VEMExportItem ret = new d7vemSPExportItem(ID, this); // don't add to Dispoables list - this can BTW be called recurively because d7vemSPExportItem.EndExport calls d7vemSPExportManager.EndExport
                // ~~~~~~

                Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(this.SubscriberId) + "Enter succeeded: ID=" + ID.ToString());
                return ret;
            }
            catch (System.Exception e) {
                Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(this.SubscriberId) + "Enter FAILED: : ID=" + ID.ToString() + ", exception:" + Environment.NewLine +
                    ZalviRo.Core.ExceptionBase.GetMessage(true, e)
                    );
                throw;
            }
        }
        /// <summary>
        /// The caller always gets an exposed ID, never the real engine export ID.
        /// </summary>
        public int PrepareNewExport(string ProjectPath, int ItemType, string ItemName) {
            Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(this.SubscriberId) + "PrepareNewExport: [" + ProjectPath + "], type=" + ItemType.ToString() + ", name=[" + ItemName + "]");

            // Housekeeping runs before a subscriber is acquired for the new export.
            this._mapExportId2SubscriberPoolAccessAndExportIdInfo.CleanupOldDeleted();
            Helpers.CleanupReturnedCOMInterfaces();

            int idToReturn = 0;
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {

                IVEMOffice theOffice = Helpers.GetVemOffice();
                autoReleaseComObjects.Insert(0, theOffice);

                SubscribersPoolAccess spAccess = null;
                IVEMExportManager exportManager = null;
                int? realExportId = null;
                try {
                    // May wait for a free real subscriber, up to the configured delay.
                    spAccess = new SubscribersPoolAccess(d7vemSPOffice.Pool, Helpers.GetGetSubscriberDelayInMilliseconds());

                    // Now accessing real subscriber exported to caller via d7vemSPOffice.SubscribeSucceeded as id
                    exportManager = theOffice.Enter(spAccess.RealSubscriberId);
                    autoReleaseComObjects.Insert(0, exportManager);

                    ZalviRo.dordelix.Misc.Ini misc = new ZalviRo.dordelix.Misc.Ini();
                    ZalviRo.Configuration.Common.Settings settings = new ZalviRo.Configuration.Common.Settings();
                    string filepath = settings.GetProperty("zalviro.data.ddi.aliases.filepath");
                    // Any nonzero setting makes every call fail here, after a subscriber is
                    // acquired but before a real export exists, so only spAccess is cleaned up.
                    D7VEM_ExportFLagsEnum noThrowFlag = (D7VEM_ExportFLagsEnum)misc.GetProfileInt("General", "D7VEM_throwAtPrepareNewExport", 0, filepath);
                    if (noThrowFlag != 0) {
                        throw new System.Exception("PAS PrepareNewExport");
                    }
                    realExportId = exportManager.PrepareNewExport(ProjectPath, ItemType, ItemName);


                    // ~~~~~~
                    SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = new SubscriberPoolAccessAndExportIdHolder(realExportId.Value, spAccess);

                    // idToReturn is our NEW exportId
                    idToReturn = d7vemSPExportManager.getNextId();
                    // The mapping is stored only once the real export exists. If this line is not
                    // reached, no exposed ID is handed out.
                    this._mapExportId2SubscriberPoolAccessAndExportIdInfo[idToReturn] = spAndEIdHolder;
                    // ~~~~~~
                    Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(this.SubscriberId) + "PrepareNewExport succeeded: exposed (returned) ExportItem Id=" + idToReturn.ToString() + ", real Id=" + (!realExportId.HasValue ? "<null>" : realExportId.ToString()));
                }
                catch (System.Exception e) {
                    Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(this.SubscriberId) + "PrepareNewExport FAILED: exception:" + Environment.NewLine +
                        ZalviRo.Core.ExceptionBase.GetMessage(true, e)
                        );
                    // realExportId is set only after exportManager is assigned, so exportManager
                    // is non-null inside this check. Cleanup failures are swallowed so that the
                    // original exception is the one rethrown.
                    try {
                        if (realExportId != null) {
                            exportManager.DeleteEx(realExportId.Value, true);
                        }
                    }
                    catch (System.Exception) { }
                    try {
                        if (spAccess != null) {
                            // Disposes the pool access acquired above, so a failed prepare does
                            // not keep it.
                            spAccess.Dispose();
                        }
                    }
                    catch (System.Exception) { }
                    throw;
                }
            }

            return idToReturn;
        }
        public object BrowseExportItems2() {
            // lock should not be necessary - container object _mapExportId2SubscriberPoolAccessAndExportIdInfo checks this
            return this._mapExportId2SubscriberPoolAccessAndExportIdInfo.BrowseExportItems(true);
        }

        public void Dispose() {
            // [nothing to do here]
        }
    }
}
