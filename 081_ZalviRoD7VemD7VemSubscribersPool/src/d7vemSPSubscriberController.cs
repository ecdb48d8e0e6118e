/*
 * Cancels an export by mapping the virtual subscriber id and the exposed export id to the real
 * subscriber id and real export id. It then forwards the call to the real office's subscriber
 * controller.
 */
namespace ZalviRo.D7Vem.D7VemSubscribersPool {
    using ZalviRo.dordelix;
    using D7VEMLib;
    using ZalviRo.dordelix.InteropServices;
    using ZalviRo.D7Vem.D7VemSubscribersPool.Export;

    internal class d7vemSPSubscriberController : IVEMSubscriberController {
        public object CancelExport(string subscriberID, int exportID, object extra) {
            // This overload passes throwIfNotFound as true, so an unknown export id throws here
            // before anything is forwarded.
            SubscriberPoolAccessAndExportIdHolder spAndEIdHolder = d7vemSPOffice.VirtualPool.Getd7vemSPExportManagerFromExportId(subscriberID).GetSubscriberPoolAccessAndExportIdInfo(exportID);
            string realSubscriberId = spAndEIdHolder.SubscribersPoolAccess.RealSubscriberId;
            int realExportId = spAndEIdHolder.RealExportId;
            return (Helpers.GetVemOffice() as IVEMOffice2).GetSubscriberController().CancelExport(realSubscriberId, realExportId, extra);
        }
    }
}
