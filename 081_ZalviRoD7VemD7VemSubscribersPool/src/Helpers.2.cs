/*
 * The static gateway to the D7VEM COM office. At type initialisation it reads a subscriber delay
 * and a service switch from the INI file named by a setting. It creates office objects either
 * through the service or in process, and it deletes real exports. After each deletion it raises
 * ExportDeleted, which the export id maps use to drop their entries.
 */
using System;
using ZalviRo.ggotools;
using D7VEMLib;
using D7VEMSERVICELib;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    static class Helpers
    {
        internal static bool ForceInProcess { get; set; }
        internal static bool DisableGCCollect { get; set; }

        private static int getSubscriberDelayInMilliseconds;
        private static bool useService;
        
        /// <summary>
        /// Defaults are 30000 ms and service use; values from the INI file replace them, and the
        /// same defaults apply when a key is absent.
        /// </summary>
        static Helpers()
        {
            //default value
            getSubscriberDelayInMilliseconds = 30000;
            useService = true;

            ggotools.Misc.Ini ini = new ggotools.Misc.Ini();
            var settings = new ZalviRo.Configuration.Common.Settings();
            string iniFile = settings.GetProperty("zalviro.data.ddi.aliases.filepath");
            getSubscriberDelayInMilliseconds = ini.GetProfileInt("General", "D7VEM_PoolGetRealSubscriberDelay", 30000, iniFile);
            // Any non-zero D7VEM_PoolUseService value enables the service; only 0 disables it.
            useService = !(((int)0) == ini.GetProfileInt("General", "D7VEM_PoolUseService", 1, iniFile));
        }

        /// <summary>
        /// Throws PoolDisposed once the pool is disposed. The caller owns the returned COM object;
        /// the callers here register it with AutoReleaseComObjects.
        /// </summary>
        internal static IVEMOffice GetVemOffice()
        {
            if (d7vemSPOffice.PoolDisposed)
                d7vemSPException.ThrowPoolDisposed();

            IVEMOffice ret;
            if (useService && !ForceInProcess)
            {
                ret = new VEMOfficeServiceClass() as IVEMOffice;
            }
            else
                ret = new VEMOfficeClass();
            IVEMOfficeInternal ret2 = ret as IVEMOfficeInternal;
            ret2.SetInternalFlags(1, null);
            return ret;
        }

        internal static int GetGetSubscriberDelayInMilliseconds()
        {
            return getSubscriberDelayInMilliseconds;
        }

        internal static void CleanupReturnedCOMInterfaces()
        {            
            // Forces a full garbage collection unless DisableGCCollect is set.
            if(!DisableGCCollect)
                System.GC.Collect();
        }

        /// <summary>
        /// Enters the real subscriber's export manager and deletes the export. ExportDeleted is
        /// raised only after DeleteEx returns, so a failed deletion leaves the export id maps
        /// unchanged.
        /// </summary>
        internal static void DeleteExportId(string realSubscriberId, int realExportId, bool purgeTempFiles)
        {
            using (ggotools.InteropServices.AutoReleaseComObjects ACO = new ggotools.InteropServices.AutoReleaseComObjects())
            {
                IVEMOffice pVEMOffice = Helpers.GetVemOffice();
                ACO.Insert(0, pVEMOffice);
                
                IVEMExportManager pVEMExportManager = pVEMOffice.Enter(realSubscriberId);
                ACO.Insert(0, pVEMExportManager);
                
                pVEMExportManager.DeleteEx(realExportId, purgeTempFiles);
                if (ExportDeleted != null)
                    ExportDeleted(null, new ExportDeletedEventArgs { RealSubscriberId = realSubscriberId, RealExportId = realExportId });
            }
        }

        public static event ExportDeletedEventHandler ExportDeleted;
    }

    class ExportDeletedEventArgs : EventArgs
    {
        public string RealSubscriberId { get; set; }
        public int RealExportId { get; set; }
    }
}
