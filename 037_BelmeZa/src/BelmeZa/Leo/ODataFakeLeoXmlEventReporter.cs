/*
 * No-op implementation of the reporter contract. Start, Stop and Dispose do nothing, so it can
 * stand wherever no events should be written.
 */
using ZalviRo.LEO;

namespace BelmeZa.Leo
{
    public class ODataFakeLeoXmlEventReporter : IODataLeoXmlEventReporter
    {
        public void Start(string user, string clientIp, string destination, string url, string projectPath, string itemName, string menuPath, int itemType = 1, D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO, string description = "OData Request")
        {
        }

        public void Stop(D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO)
        {
        }

        public void Dispose()
        {
        }
    }
}
