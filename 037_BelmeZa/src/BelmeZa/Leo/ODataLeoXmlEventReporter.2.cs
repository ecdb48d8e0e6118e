/*
 * Reports the start and end of one OData request as a pair of LEO XML events. Start stores the
 * user, client IP and destination and sends event 1001 with the request details; Stop sends event
 * 1003 with the start and end times and the stored values, and Dispose calls Stop, so a using
 * block around the reporter closes the pair. Both events carry the same per-instance GUID as their
 * connection id, which ties them together. The static DisableLEO flag turns every call into a
 * no-op, and ODataFakeLeoXmlEventReporter offers the same interface with empty methods.
 */
using ZalviRo.Core.Xml;
using ZalviRo.LEO;
using System;
using System.Xml;

namespace BelmeZa.Leo
{
    internal class ODataLeoXmlEventReporter : IODataLeoXmlEventReporter, IDisposable
    {
        /// <summary>
        /// Process-wide; GlobalData.Configure sets it from GeneralSettings.DisableLEO at
        /// application start.
        /// </summary>
        public static bool DisableLEO { get; set; }

        public ODataLeoXmlEventReporter()
        {
        }
        /// <summary>
        /// Runs Dispose(false), which only marks the object disposed and never sends the 1003
        /// event; exceptions are dropped because one escaping a finalizer ends the process.
        /// </summary>
        ~ODataLeoXmlEventReporter()
        {
            try
            {
                this.Dispose(false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fixed for the instance's lifetime, so a reporter started twice reports both requests
        /// under the same connection id.
        /// </summary>
        private string _guid = Guid.NewGuid().ToString();
        /// <summary>
        /// Non-null only between a Start that reported and the next Stop; Stop uses it both as the
        /// start time and as the sign that there is an event pair to close.
        /// </summary>
        private DateTime? _dtStart;
        private string _user;
        private string _clientIp;
        private string _destination;

        public void Start(string user, string clientIp, string destination, string url, string projectPath, string itemName, string menuPath, int itemType = 1, D7LOGSeverity severity = D7LOGSeverity.LOG_INFORMATION, string description = "OData Request")
        {
            if (DisableLEO)
                return;

            _dtStart = DateTime.UtcNow;
            _user = user;
            _clientIp = clientIp;
            _destination = destination;

            ODataLeoXmlEvent ev = new ODataLeoXmlEvent(1001, severity);
            XmlDocument d = ev.Doc;
            XmlNode rootNode = d.SelectSingleNode("/event");

            XmlElement timeNode = CreateTimeElement(d, "time", _dtStart.Value);
            rootNode.AppendChild(timeNode);

            XmlElement description1 = d.CreateElement("description");
            rootNode.AppendChild(description1);
            description1.InnerText = description;

            description1.AppendChild(d.CreateElementWithInnerText("id", "1001"));
            description1.AppendChild(d.CreateElementWithInnerText("object", "object???"));
            description1.AppendChild(d.CreateElementWithInnerText("project", projectPath));
            description1.AppendChild(d.CreateElementWithInnerText("itemtype", itemType.ToString()));
            description1.AppendChild(d.CreateElementWithInnerText("itemname", itemName));

            XmlElement connectionNode = d.CreateElement("connection");
            description1.AppendChild(connectionNode);
            XmlElement idNode = d.CreateElement("id");
            connectionNode.AppendChild(idNode);
            XmlCDataSection cdata = d.CreateCDataSection("{" + _guid + "}");
            idNode.AppendChild(cdata);

            description1.AppendChild(d.CreateElementWithInnerText("vision_exp_url", url));
            description1.AppendChild(d.CreateElementWithInnerText("vision_exp_type", "OData"));
            description1.AppendChild(d.CreateElementWithInnerText("vision_exp_dest", destination));
            description1.AppendChild(d.CreateElementWithInnerText("vision_ip", _clientIp));
            description1.AppendChild(d.CreateElementWithInnerText("vision_user", _user));

            description1.AppendChild(d.CreateElementWithInnerText("vision_name", projectPath));
            description1.AppendChild(d.CreateElementWithInnerText("vision_itemname", itemName));
            description1.AppendChild(d.CreateElementWithInnerText("menupath", menuPath));
            
            ev.ReportEventXML(severity);
        }
        public void Stop(D7LOGSeverity severity = D7LOGSeverity.LOG_INFORMATION)
        {
            if (DisableLEO)
                return;
            
            // A Stop without a reported Start, or a second Stop, returns here; the finally below
            // clears the start time even when reporting throws, so 1003 is sent at most once per
            // Start.
            if (!_dtStart.HasValue)
                return;

            try
            {
                DateTime dtEnd = DateTime.UtcNow;

                ODataLeoXmlEvent ev = new ODataLeoXmlEvent(1003, severity);
                XmlDocument d = ev.Doc;
                XmlNode rootNode = d.SelectSingleNode("/event");
                
                // The 1003 event carries two time elements: the stored start as
                // vision_exp_timestart and the current UTC time as time.
                XmlElement timeNode = CreateTimeElement(d, "vision_exp_timestart", _dtStart.Value);
                rootNode.AppendChild(timeNode);
                
                timeNode = CreateTimeElement(d, "time", dtEnd);
                rootNode.AppendChild(timeNode);

                XmlElement description1 = d.CreateElement("description");
                rootNode.AppendChild(description1);
                description1.InnerText = "OData Request";

                description1.AppendChild(d.CreateElementWithInnerText("id", "1003"));

                XmlElement connectionNode = d.CreateElement("connection");
                description1.AppendChild(connectionNode);
                XmlElement idNode = d.CreateElement("id");
                connectionNode.AppendChild(idNode);
                XmlCDataSection cdata = d.CreateCDataSection("{" + _guid + "}");
                idNode.AppendChild(cdata);

                description1.AppendChild(d.CreateElementWithInnerText("vision_exp_dest", _destination));
                description1.AppendChild(d.CreateElementWithInnerText("vision_ip", _clientIp));
                description1.AppendChild(d.CreateElementWithInnerText("vision_user", _user));

                ev.ReportEventXML(severity);
            }
            finally
            {
                _dtStart = null;
            }
        }

        /// <summary>
        /// Writes dt as "yyyy-MM-dd HH:mm:ss" with no zone marker; callers pass UtcNow, so the text
        /// is UTC while localoffsethour gives the local zone's offset at that instant as hours and
        /// minutes, e.g. UTC+01:00 gives "0100" and UTC+05:30 gives "0530". The tickcount attribute
        /// is Environment.TickCount, milliseconds since system start, read when the element is
        /// built.
        /// </summary>
        private static XmlElement CreateTimeElement(XmlDocument doc, string name, DateTime dt)
        {
            XmlElement timeNode = doc.CreateElementWithInnerText(name, dt.ToString("yyyy-MM-dd HH:mm:ss"));

            TimeZoneInfo tz = TimeZoneInfo.Local;
            TimeSpan offset = tz.GetUtcOffset(dt);
            string strOffset;
            strOffset = offset.Hours.ToString("00") + offset.Minutes.ToString("00");

            timeNode.Attributes.Append(doc.CreateAttributeWithValue("localoffsethour", strOffset.ToString()));
            timeNode.Attributes.Append(doc.CreateAttributeWithValue("tickcount", Environment.TickCount.ToString()));

            return timeNode;
        }

        #region Implementation of IDisposable

        private bool _disposed;
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // Only an explicit Dispose closes the event pair; the _disposed flag makes any later
            // Dispose return at once.
            if (disposing)
            {
                // dispose-only, i.e. non-finalizable logic
                Stop();
            }

            // shared cleanup logic
            _disposed = true;
        }
        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion
    }

    /// <summary>
    /// Same interface as the real reporter, but every method is empty, so using it sends no events
    /// whatever DisableLEO holds.
    /// </summary>
    public class ODataFakeLeoXmlEventReporter : IODataLeoXmlEventReporter, IDisposable
    {
        public void Start(string user, string clientIp, string destination, string url, string projectPath, string itemName, string menuPath, int itemType = 1, D7LOGSeverity severity = D7LOGSeverity.LOG_INFORMATION, string description = "OData Request")
        {
        }
        public void Stop(D7LOGSeverity severity = D7LOGSeverity.LOG_INFORMATION)
        {
        }
        public void Dispose()
        {
        }
    }
}
