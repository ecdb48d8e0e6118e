/*
 * Contract for reporting one request as a start event and a later stop event. Severity and
 * description default to informational values.
 */
using ZalviRo.LEO;
using System;

namespace BelmeZa.Leo
{
    interface IODataLeoXmlEventReporter : IDisposable
    {
        void Start(string user, string clientIp, string destination, string url, string projectPath, string itemName, string menuPath, int itemType = 1, D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO, string description = "OData Request");

        void Stop(D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO);
    }
}
