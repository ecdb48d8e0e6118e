namespace ZalviRo.D7Vem.D7VemSubscribersPool {
    using System;
    using D7VEMLib;
    using ZalviRo.dordelix.InteropServices;
    using ZalviRo.Configuration.Common;
    using System.IO;
    using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;

    // Shared exports (and export items) are fully equivalent to non-shared exports (and export items).
    // We identify export items with their ID (int).
    // We create an export item via d7vemSPExportManager.PrepareNewExport and give the relevant documentation there.

    internal class d7vemSPExportItem : VEMExportItem, IVEMExportItem, IDisposable {

        // ~~~~~~~~~~~ Static vars ~~~~~~~~~~~
        static private D7VEM_ExportFLagsEnum _pdfExportFlags, _outputExportFlags, _htmlExportFlags;
        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

        static d7vemSPExportItem() {
            // Read once per AppDomain, when the type is first used, so changes to the settings
            // file only take effect here after a restart.
            ZalviRo.dordelix.Misc.Ini misc = new ZalviRo.dordelix.Misc.Ini();
            ZalviRo.Configuration.Common.Settings settings = new ZalviRo.Configuration.Common.Settings();
            string filepath = settings.GetProperty("zalviro.data.ddi.aliases.filepath");
            // The third argument serves as the default, so a missing key means
            // D7VEM_CleanupTempPath alone.
            _pdfExportFlags = (D7VEM_ExportFLagsEnum)misc.GetProfileInt("General", "D7VEM_PoolPdfExportFlags", (int)D7VEM_ExportFLagsEnum.D7VEM_CleanupTempPath, filepath);
            _outputExportFlags = (D7VEM_ExportFLagsEnum)misc.GetProfileInt("General", "D7VEM_PoolOutputExportFlags", (int)D7VEM_ExportFLagsEnum.D7VEM_CleanupTempPath, filepath);
            _htmlExportFlags = (D7VEM_ExportFLagsEnum)misc.GetProfileInt("General", "D7VEM_PoolHtmlExportFlags", (int)D7VEM_ExportFLagsEnum.D7VEM_CleanupTempPath, filepath);
        }
        /// <summary>
        /// Dispose holds nothing, so the finalizer has no resources to release.
        /// </summary>
        ~d7vemSPExportItem() {
            Dispose();
        }

        // Export id which we return to callers (but that's not the id that's used by real subscribers). This means it can be completely different from what our peers return
        // as their id, but IT IS NOT UNIQUE! Therefore we need SubscriberId below!
        // We enable mulitple calls to d7vemSPExportManager.EndExport with the same id (we need that for d7vemSPExportManager.Delete)
        private int? _d7vemSPExportManagerId;
        // Where we store committed exports.  we NEED this reference and not only the export ID, or else the SubscribersPool with DIP modules might be deleted:
        // The caller still holds a reference to the returned pVEMExportManager object which we return in FILE_FormatExport_export but only gives us
        // IVEMExportItemObj_export AFTER we've called the respective function here!
        // => We need the "source" objects d7vemSubscribers so that these objects stay alive during writes to their vars!
        private d7vemSPExportManager _d7vemSPExportManager;
        // We call d7vemSPExportManager.EndExport within d7vemSPExportItem.EndExport - to resemble yet unknown behavior of the original VEM.
        // However, this gives FAILED: exception: VEMException {HRESULT=-2147467259, Description='D7VEM: no item with ID 1 for export.', PathName='RPC server', Source='Interop.D7VEMLib' since the old code doesn't find the d7vem objects anymore - their ids are removed in d7vemSPRpcEnvironment.OnServerUninitialize
        // => if we're being deleted by the rpc helper, there's no need for manually sending EndExport since everythings closing down anyway...
        private bool _d7vemSPExportManagerEndExportCalled = false;

        // ~~~~~~~~~~~~~~~~~~~~
        private string _realSubscriberId;
        /// <summary>
        /// The real IDs are copied here because EndExport removes the mapping for this item's ID.
        /// After that, a lookup by the exposed ID can no longer reach them.
        /// </summary>
        private int _realExportId;
        // ~~~~~~~~~~~~~~~~~~~~

        public d7vemSPExportItem(int d7vemSPExportManagerId, d7vemSPExportManager d7vemSPExportManager) {
            this._d7vemSPExportManagerId = d7vemSPExportManagerId;
            this._d7vemSPExportManager = d7vemSPExportManager;

            // The mapping for this ID must exist when the wrapper is built. Enter looks the ID up
            // before constructing one.
            ZalviRo.D7Vem.D7VemSubscribersPool.Export.SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = this._d7vemSPExportManager.GetSubscriberPoolAccessAndExportIdInfo(d7vemSPExportManagerId);

            this._realSubscriberId = spAndEIdHolder.SubscribersPoolAccess.RealSubscriberId;
            this._realExportId = spAndEIdHolder.RealExportId;
        }

        // Return an export item. export ID out of range => exception
        private IVEMExportItem getIVEMExportItem(string realSubscriberId, int realExportId) {
            // The office and export manager are released when this block ends. Only the export
            // item leaves the method, and each caller registers it for release in its own block.
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMOffice theOffice = Helpers.GetVemOffice();
                autoReleaseComObjects.Insert(0, theOffice);

                IVEMExportManager exportManager = theOffice.Enter(realSubscriberId);
                autoReleaseComObjects.Insert(0, exportManager);

                IVEMExportItem d7VemExportItem = exportManager.Enter(realExportId);
                // the returned export item is not released here - the caller takes care of it

                return d7VemExportItem;
            }
        }
        /// <summary>
        /// The real IDs are resolved through the mapping on every call, so this works only while
        /// the mapping exists, that is, before EndExport.
        /// </summary>
        private IVEMExportItem getIVEMExportItem() {
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                ZalviRo.D7Vem.D7VemSubscribersPool.Export.SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = this._d7vemSPExportManager.GetSubscriberPoolAccessAndExportIdInfo(this._d7vemSPExportManagerId.Value);
                return this.getIVEMExportItem(spAndEIdHolder.SubscribersPoolAccess.RealSubscriberId, spAndEIdHolder.RealExportId);
            }
        }

        /// <summary>
        /// After this call other callers may use the same real subscriber, so anything this export
        /// needs from it must be fetched first.
        /// </summary>
        private void shareRealSubscriberWithOthers() {
            this._d7vemSPExportManager.GetSubscriberPoolAccessAndExportIdInfo(this._d7vemSPExportManagerId.Value).ShareSubscriberWithOthers();
        }

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        public void AddObject(string Identifier, object pInterface) {
            // InternalAddObject: called by the client in order to add objects (ppliers) to the export manager that are needed by the export.
            // The identifier explains internally used name for which the object (parameter pInterface) is registered. 
            // The client can use one or more such identifiers for different objects if they are defined appropriate to the corresponding interface

            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                autoReleaseComObjects.Insert(0, d7VemExportItem);

                d7VemExportItem.AddObject(Identifier, pInterface);
            }
        }
        /// <summary>
        /// Can be called more than once. The real export is ended on every call, but the manager is
        /// told only once per wrapper.
        /// </summary>
        public void EndExport() {
            // InternalEndExport: this must be reject by the export manager implementation to release all internal objects and the model(s).
            Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId) + "EndExport");

            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                try {
                    try {
                        // Uses the copied real IDs rather than the mapping, so it still works
                        // after the manager has dropped the mapping.
                        IVEMExportItem d7VemExportItem = this.getIVEMExportItem(this._realSubscriberId, this._realExportId);
                        autoReleaseComObjects.Insert(0, d7VemExportItem);

                        // A failure here is swallowed by the inner catch, so the manager below is
                        // still notified.
                        d7VemExportItem.EndExport();
                    }
                    catch (System.Exception) {
                        // ignored - the export manager must be told in any case
                    }

                    // The flag keeps this to one manager call per wrapper, because after the first
                    // call the mapping for this ID is gone.
                    if (!this._d7vemSPExportManagerEndExportCalled && this._d7vemSPExportManagerId.HasValue) {
                        this._d7vemSPExportManager.EndExport(this._d7vemSPExportManagerId.Value);
                        this._d7vemSPExportManagerEndExportCalled = true;
                    }
                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId) + "EndExport succeeded");
                }
                catch (System.Exception e) {
                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId) + "EndExport FAILED: exception:" + Environment.NewLine + ZalviRo.Core.ExceptionBase.GetMessage(true, e));
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns the page count reported by the engine.
        /// </summary>
        public Int32 ExportHTML(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, Int32 ExportFlags) {
            Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportHTML: PreferredTempPath=["+PreferredTempPath+"]");
            // The configured flags are ORed in, so settings can add flags but never clear ones the
            // caller passed. For example, a caller passing 0 with the default setting gets
            // D7VEM_CleanupTempPath.
            ExportFlags = ExportFlags | (int)_htmlExportFlags;

            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                try {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    Int32 noOfFiles = d7VemExportItem.ExportHTML(pGetDatabaseConnectionInfos, PreferredTempPath, ExportFlags);
                    // Tests the merged flags, so this also runs when only the configured setting
                    // asked for cleanup.
                    if ((ExportFlags & (int)D7VEM_ExportFLagsEnum.D7VEM_CleanupTempPath) != 0) {
                        // Ensure, nobody needs this anymore when DeleteEx is called later
                        d7VemExportItem.GetPagePath(1); // 0 = master, 1 = first page
                        // Must follow the GetPagePath call above. The path is resolved while this
                        // export still owns the subscriber. HTML resolves page 1, while PDF and
                        // output formats resolve page 0.
                        shareRealSubscriberWithOthers();
                    }

                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportHTML succeeded, # of pages:"+noOfFiles.ToString());
                    return noOfFiles;
                }
                catch (System.Exception e) {
                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportHTML FAILED: exception:"+Environment.NewLine+ZalviRo.Core.ExceptionBase.GetMessage(true, e));
                    throw;
                }
            }
        }
        public void ExportOutputFormat(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string OutputFormatName, string InitialFile, string Topic, string FileNameOutFormat, string PreferredTempPath, Int32 ExportFlags) {
            Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportOutputFormat: OutputFormatName=["+OutputFormatName+"], InitialFile=["+InitialFile+"], Topic=["+Topic+"], FileNameOutFormat=["+FileNameOutFormat+"], PreferredTempPath=["+PreferredTempPath+"]");
            // Same merge as in ExportHTML: configured flags can only add bits.
            ExportFlags = ExportFlags | (int)_outputExportFlags;

            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                try {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    d7VemExportItem.ExportOutputFormat(pGetDatabaseConnectionInfos, OutputFormatName, InitialFile, Topic, FileNameOutFormat, PreferredTempPath, ExportFlags);
                    // Uses the merged flags, as in ExportHTML.
                    if ((ExportFlags & (int)D7VEM_ExportFLagsEnum.D7VEM_CleanupTempPath) != 0) {
                        // Ensure, nobody needs this anymore when DeleteEx is called later
                        d7VemExportItem.GetPagePath(0); // 0 = master, 1 = first page
                        // Must follow the GetPagePath call above, before the subscriber is shared.
                        this.shareRealSubscriberWithOthers();
                    }

                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportOutputFormat succeeded");
                }
                catch (System.Exception e) {
                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportOutputFormat FAILED: exception:"+Environment.NewLine+ZalviRo.Core.ExceptionBase.GetMessage(true, e));
                    throw;
                }
            }
        }
        public void ExportPDF(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, Int32 ExportFlags) {
            Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportPDF: PreferredTempPath=["+PreferredTempPath+"]");
            // Same merge as in ExportHTML: configured flags can only add bits.
            ExportFlags = ExportFlags | (int)_pdfExportFlags;

            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                try {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    d7VemExportItem.ExportPDF(pGetDatabaseConnectionInfos, PreferredTempPath, ExportFlags);
                    // Uses the merged flags, as in ExportHTML.
                    if ((ExportFlags & (int)D7VEM_ExportFLagsEnum.D7VEM_CleanupTempPath) != 0) {
                        // Ensure, nobody needs this anymore when DeleteEx is called later
                        d7VemExportItem.GetPagePath(0); // 0 = master, 1 = first page
                        // Must follow the GetPagePath call above, before the subscriber is shared.
                        this.shareRealSubscriberWithOthers();
                    }

                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportPDF succeeded");
                }
                catch (System.Exception e) {
                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"ExportPDF FAILED: exception:"+Environment.NewLine+ZalviRo.Core.ExceptionBase.GetMessage(true, e));
                    throw;
                }
            }
        }
        public string GenerateJSONParameters(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos) {
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                autoReleaseComObjects.Insert(0, d7VemExportItem);

                string ret = d7VemExportItem.GenerateJSONParameters(pGetDatabaseConnectionInfos);
                return ret;
            }
        }
        public string GetDefaultDestination() {
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                autoReleaseComObjects.Insert(0, d7VemExportItem);

                return d7VemExportItem.GetDefaultDestination();
            }
        }
        public string GetElementPath(System.Int32 index, string Identifier) {
            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                autoReleaseComObjects.Insert(0, d7VemExportItem);

                return d7VemExportItem.GetElementPath(index, Identifier);
            }
        }
        public string GetPagePath(Int32 index) {
            // Note: d7vemSPExportItem.GetPagePath might be called subsequently even after d7vemSPExportManager.EndExport was called. during ExportHTML or ExportOutputFormat
            // because these funcitons are called asynchronously! GetPagePath then gives us "FAILED: exception: ..."
            // Hence we cannot postpone asking for the path from d7Vem until needed by caller via GetPagePath but must rather do this in d7vemSPExportItem.ExportHTML or .ExportOutputFormat above
            // to ensure the output has been generated already and d7Vem knows the path!

            using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                autoReleaseComObjects.Insert(0, d7VemExportItem);

                // Resolved through the mapping, so this fails once EndExport has run.
                string pathName = d7VemExportItem.GetPagePath(index);
                string fileSize;
                // The size is only logged. A missing file or an empty path logs the exception text
                // instead, and the path is still returned.
                try {
                    FileInfo fileInfo = new System.IO.FileInfo(pathName);

                    fileSize = fileInfo.Length.ToString();
                }
                catch (System.Exception e) {
                    fileSize = ZalviRo.Core.ExceptionBase.GetMessage(true, e);
                }
                Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"GetPagePath: index=["+index.ToString()+"] => ["+pathName+"], len="+fileSize);
                return pathName;
            }
        }
        public object GetParameters(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos) {
            Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"GetParameters");
            // The try encloses the using block, so an exception raised while releasing the COM
            // object is logged as well.
            try {
                using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    var ret = d7VemExportItem.GetParameters(pGetDatabaseConnectionInfos);
                    Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"GetParameters succeeded");
                    return ret;
                }
            }
            catch (System.Exception e) {
                Global.Logger.WriteLine(FileLogger.GetExportItemIDText(this._d7vemSPExportManager.SubscriberId, this._d7vemSPExportManagerId)+"GetParameters FAILED: exception:"+Environment.NewLine+ZalviRo.Core.ExceptionBase.GetMessage(true, e));
                throw;
            }
        }

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        public string ItemName {
            // Each property read resolves and releases a fresh engine export item, so nothing is
            // cached and every read is a COM round trip.
            get {
                using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    return d7VemExportItem.ItemName;
                }
            }
        }
        public int ItemType {
            get {
                using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    int ret = d7VemExportItem.ItemType;
                    return ret;
                }
            }
        }
        public string ProjectName {
            get {
                using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    return d7VemExportItem.ProjectName;
                }
            }
        }
        public int State {
            get {
                using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    return d7VemExportItem.State;
                }
            }
        }
        public string LEOItemID {
            get {
                using (AutoReleaseComObjects autoReleaseComObjects = new AutoReleaseComObjects()) {
                    IVEMExportItem d7VemExportItem = this.getIVEMExportItem();
                    autoReleaseComObjects.Insert(0, d7VemExportItem);

                    return d7VemExportItem.LEOItemID;
                }
            }
        }
        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public void Dispose() {
            // Locks only this object and releases nothing.
            lock (this) {
                // [nothing to dispose]
            }
        }

    }
}
