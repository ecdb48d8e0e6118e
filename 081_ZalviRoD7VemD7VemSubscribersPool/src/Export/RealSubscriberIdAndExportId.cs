/*
 * A plain mutable pair of a real subscriber id and a real export id, used as the value type in the
 * export id maps.
 */
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using ZalviRo.ggotools;


namespace ZalviRo.D7Vem.D7VemSubscribersPool.Export
{
    class RealSubscriberIdAndExportId
    {
        public string RealSubscriberId { get; set; }
        public int RealExportId { get; set; }
    }

}
