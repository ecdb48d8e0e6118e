/*
 * Gives access to the D7VEM office COM objects. It reads two settings from an ini file once,
 * creates either the service office or the in-process office, and deletes exports while announcing
 * each deletion through the static ExportDeleted event. ForceInProcess and DisableGCCollect are
 * process-wide switches.
 */
using System;
using D7VEMLib;
using D7VEMSERVICELib;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.InteropServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    #region types for events in helpers

    internal delegate void ExportDeletedEventHandler(object sender, ExportDeletedEventArgs e);

    internal class ExportDeletedEventArgs : EventArgs
    {
        public string RealSubscriberId { get; set; }
        public int RealExportId { get; set; }
    };
    
    #endregion

    internal static class Helpers
    {
        static private int getSubscriberDelayInMilliseconds = 30000;
        static private Boolean useService = true;

        /// <summary>
        /// Both values come from the ini file named by the zalviro.data.ddi.aliases.filepath
        /// property; the defaults are 30000 ms and use of the service, and any nonzero value
        /// enables the service.
        /// </summary>
        static Helpers()
        {
            Ini ini = new Ini();
            string path = new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.data.ddi.aliases.filepath");
            getSubscriberDelayInMilliseconds = ini.GetProfileInt("General", "D7VEM_PoolGetRealSubscriberDelay", 30000, path);
            useService = ini.GetProfileInt("General", "D7VEM_PoolUseService", 1, path) != 0;
        }

        static internal Boolean ForceInProcess { get; set; }

        static internal Boolean DisableGCCollect { get; set; }

        static public event ExportDeletedEventHandler ExportDeleted;
        
        static internal IVEMOffice GetVemOffice()
        {
            // No office is created once the pool is disposed; the call throws instead.
            if (d7vemSPOffice.PoolDisposed)
                d7vemSPException.ThrowPoolDisposed();

            IVEMOffice office;
            // Uses the service office unless the ini disables it or ForceInProcess is set.
            if (useService && !ForceInProcess)
                office = new VEMOfficeServiceClass();
            else
                office = new VEMOfficeClass();
            (office as IVEMOfficeInternal).SetInternalFlags((int)d7vemEnums.EnumInternalFlags.IF_SetBypassInConstruction, null);
            return office;
        }

        static internal int GetGetSubscriberDelayInMilliseconds()
        {
            return getSubscriberDelayInMilliseconds;
        }

        /// <summary>
        /// Forces a full collection unless DisableGCCollect is set; it does not wait for pending
        /// finalizers.
        /// </summary>
        static internal void CleanupReturnedCOMInterfaces()
        {
            if (!DisableGCCollect)
                GC.Collect();
        }

        static internal void DeleteExportId(string realSubscriberId, int realExportId, Boolean purgeTempFiles)
        {
            using (AutoReleaseComObjects autoRelease = new AutoReleaseComObjects())
            {
                IVEMOffice office = GetVemOffice();
                autoRelease.Insert(0, office);
                IVEMExportManager exportManager = office.Enter(realSubscriberId);
                autoRelease.Insert(0, exportManager);
                exportManager.DeleteEx(realExportId, purgeTempFiles);
                // Raised only after DeleteEx succeeds, so a failed delete notifies nobody.
                // Handlers run synchronously inside the using block, before the COM objects are
                // released.
                if (ExportDeleted != null)
                    ExportDeleted(null, new ExportDeletedEventArgs() { RealSubscriberId = realSubscriberId, RealExportId = realExportId });
            }
        }
    }
}
