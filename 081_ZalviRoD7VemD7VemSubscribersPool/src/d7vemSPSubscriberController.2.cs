/*
 * Forwards an export cancel from the pool's ids to real D7VEM. It finds the export manager for the
 * given subscriber id and maps the export id to its holder. It then calls CancelExport on the real
 * office's subscriber controller with the real subscriber and export ids.
 */
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;
using D7VEMLib;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    class d7vemSPSubscriberController : IVEMSubscriberController
    {
        /// <summary>
        /// cancel export
        /// </summary>
        /// <returns>extra object (depends on the exported library).</returns>
        public object CancelExport(string subscriberID, int exportID,
            object extra)
        {
            d7vemSPExportManager exportManager = d7vemSPOffice.VirtualPool.Getd7vemSPExportManagerFromExportId(subscriberID);
            // Throws ExportIdNotFound for an unknown export id. Reading RealExportId next throws
            // if the export has already been deleted.
            SubscriberPoolAccessAndExportIdHolder pComExportManagerInfo = exportManager.GetSubscriberPoolAccessAndExportIdInfo(exportID);
            string realId = pComExportManagerInfo.SubscribersPoolAccess.RealSubscriberId;
            int realExportId = pComExportManagerInfo.RealExportId;
            //Need to call real D7VEM
            IVEMOffice office = Helpers.GetVemOffice();
            // The office is cast to IVEMOffice2 to reach GetSubscriberController.
            IVEMOffice2 office2 = office as IVEMOffice2;
            IVEMSubscriberController ret = office2.GetSubscriberController();

            return ret.CancelExport(realId, realExportId, extra);
            
        }
    }
}
