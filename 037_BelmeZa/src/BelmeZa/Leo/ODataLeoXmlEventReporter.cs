/*
 * Writes a pair of XML events for one request. Start records the caller details and start time and
 * reports event 1001. Stop reports event 1003 with both the start and end times, and Dispose calls
 * Stop. Both events carry the same connection id, a per-instance GUID in braces, so the two can be
 * matched. The static DisableLEO flag turns Start and Stop into no-ops. Stop does nothing unless
 * Start has run since the last Stop, and it clears the start time even if reporting throws.
 */
using ZalviRo.Core.Xml;
using ZalviRo.LEO;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace BelmeZa.Leo
{
    class ODataLeoXmlEventReporter : IODataLeoXmlEventReporter
    {
        string _guid = Guid.NewGuid().ToString();

        /// <summary>
        /// Null until Start runs and null again after Stop. Stop uses it to decide whether there is
        /// anything to close.
        /// </summary>
        DateTime? _dtStart;

        /// <summary>
        /// User, client IP and destination are kept from Start because Stop repeats them without
        /// receiving them again.
        /// </summary>
        string _user;

        string _clientIp;

        string _destination;
        
        /// <summary>
        /// Set by the first Dispose call, so later calls do nothing.
        /// </summary>
        bool _disposed;

        /// <summary>
        /// Static, so setting it affects every reporter instance. When true, Start and Stop return
        /// at once and record nothing.
        /// </summary>
        public static bool DisableLEO
        {
            get;
            set;
        }

        /// <summary>
        /// The finalizer passes false, so Stop is never called from it. Any exception is swallowed.
        /// </summary>
        ~ODataLeoXmlEventReporter()
        {
            try
            {
                Dispose(false);
            }
            catch (System.Exception)
            {
            }
        }

        public void Start(string user, string clientIp, string destination, string url, string projectPath, string itemName, string menuPath, int itemType = 1, D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO, string description = "OData Request")
        {
            if (DisableLEO)
            {
                return;
            }

            // Saved before the event is built, so a later Stop still reports even if building or
            // reporting here throws.
            _dtStart = DateTime.UtcNow;

            _user = user;

            _clientIp = clientIp;

            _destination = destination;


            ODataLeoXmlEvent odataLeoXmlEvent = new ODataLeoXmlEvent(1001, severity);

            XmlDocument xmlDoc = odataLeoXmlEvent.Doc;

            XmlNode evtNode = xmlDoc.SelectSingleNode("/event");

            // The start event's time element holds the same instant that Stop later writes as
            // vision_exp_timestart.
            XmlElement timeElement = CreateTimeElement(xmlDoc, "time", _dtStart.Value);

            evtNode.AppendChild(timeElement);

            XmlElement htmlMatterElement = xmlDoc.CreateElement("description");

            evtNode.AppendChild(htmlMatterElement);

            // Setting InnerText replaces all children of the element, so the child elements must
            // be appended after this line.
            htmlMatterElement.InnerText = description;


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("id", "1001"));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("object", "object???"));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("project", projectPath));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("itemtype", itemType.ToString()));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("itemname", itemName));


            XmlElement connectionElement = xmlDoc.CreateElement("connection");

            htmlMatterElement.AppendChild(connectionElement);

            XmlElement idElement = xmlDoc.CreateElement("id");

            connectionElement.AppendChild(idElement);

            // The braced GUID goes in a CDATA section. Stop writes the same value, which links the
            // two events.
            XmlCDataSection cdataSection = xmlDoc.CreateCDataSection("{" + _guid + "}");

            idElement.AppendChild(cdataSection);

            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_exp_url", url));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_exp_type", "OData"));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_exp_dest", destination));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_ip", _clientIp));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_user", _user));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_name", projectPath));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_itemname", itemName));


            htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("menupath", menuPath));


            odataLeoXmlEvent.ReportEventXML(severity);
        }

        public void Stop(D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO)
        {
            if (DisableLEO)
            {
                return;
            }

            // Nothing to close: Start never ran, or Stop or Dispose already closed it.
            if (_dtStart == null)
            {
                return;
            }

            try
            {
                DateTime end = DateTime.UtcNow;

                // Event 1003 carries both the saved start and the current time. For example, a
                // start of 10:00:00 and an end of 10:00:02 show a two-second request.
                ODataLeoXmlEvent odataLeoXmlEvent = new ODataLeoXmlEvent(1003, severity);

                XmlDocument xmlDoc = odataLeoXmlEvent.Doc;

                XmlNode evtNode = xmlDoc.SelectSingleNode("/event");

                XmlElement timeElement = CreateTimeElement(xmlDoc, "vision_exp_timestart", _dtStart.Value);

                evtNode.AppendChild(timeElement);

                timeElement = CreateTimeElement(xmlDoc, "time", end);

                evtNode.AppendChild(timeElement);

                XmlElement htmlMatterElement = xmlDoc.CreateElement("description");

                evtNode.AppendChild(htmlMatterElement);

                // Always the default text, not the description passed to Start.
                htmlMatterElement.InnerText = "OData Request";


                htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("id", "1003"));


                XmlElement connectionElement = xmlDoc.CreateElement("connection");

                htmlMatterElement.AppendChild(connectionElement);

                XmlElement idElement = xmlDoc.CreateElement("id");

                connectionElement.AppendChild(idElement);

                XmlCDataSection cdataSection = xmlDoc.CreateCDataSection("{" + _guid + "}");

                idElement.AppendChild(cdataSection);

                htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_exp_dest", _destination));


                htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_ip", _clientIp));


                htmlMatterElement.AppendChild(xmlDoc.CreateElementWithInnerText("vision_user", _user));


                odataLeoXmlEvent.ReportEventXML(severity);
            }
            finally
            {
                // Runs in finally, so a failed report still leaves the reporter closed. A second
                // Stop then returns early.
                _dtStart = null;
            }
        }

        /// <summary>
        /// Formats dt as yyyy-MM-dd HH:mm:ss with no zone marker. It adds attributes for the local
        /// UTC offset at that instant and for the system tick count.
        /// </summary>
        private static XmlElement CreateTimeElement(XmlDocument doc, string name, DateTime dt)
        {
            XmlElement timeElement = doc.CreateElementWithInnerText(name, dt.ToString(@"yyyy-MM-dd HH:mm:ss"));

            TimeSpan localOffest = TimeZoneInfo.Local.GetUtcOffset(dt);

            // Hours and minutes as two digits each. For example, +2h gives 0200 and +5h30m gives
            // 0530.
            var offset = localOffest.Hours.ToString("00") + localOffest.Minutes.ToString("00");

            timeElement.Attributes.Append(doc.CreateAttributeWithValue("localoffsethour", offset.ToString()));

            timeElement.Attributes.Append(doc.CreateAttributeWithValue("tickcount", Environment.TickCount.ToString()));

            return timeElement;
        }
        /// <summary>
        /// Only the first call acts. With disposing true, it closes an open start by calling Stop
        /// at informational severity.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Calls Stop through Dispose(true), so a using block around a request reports the stop
        /// event on exit.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
