/*
 * Builds an XML document whose root event element carries the source, then sends its serialized
 * text with a severity to a COM event transmitter. A 64-bit process creates the transmitter
 * directly. Otherwise a helper COM object is activated by CLSID and asked to create the
 * transmitter by ProgID, and both objects are released afterwards. Callers fill Doc between Create
 * and ReportEventXML.
 */
using System;
using System.Xml;
using D7QLETRANSMITTERLib;
using ZalroRel;
using System.Runtime.InteropServices;
using ZalviRo.Core.Xml;

namespace ZalviRo.LEO
{
    /// <summary>
    /// Each real severity is a distinct bit, so values can be combined, and ALL and MASK both cover
    /// the low eight bits.
    /// </summary>
    public enum D7LOGSeverity : short
    {
        D7LOG_NONE = 0,
        D7LOG_EMERG = 1,
        D7LOG_ALERT = 2,
        D7LOG_CRIT = 4,
        D7LOG_ERR = 8,
        D7LOG_WARNING = 16,
        D7LOG_NOTICE = 32,
        D7LOG_INFO = 64,
        D7LOG_DEBUG = 128,
        D7LOG_ALL = 255,
        D7LOG_MASK = 255,
    }

    public class LeoXmlEvent
    {
        public XmlDocument Doc { get; set; }
        public String Source { get; private set; }

        public LeoXmlEvent(String source)
        {
            Source = source;
            Doc = new XmlDocument();
            XmlElement evt = Doc.CreateElement("event");

            Doc.AppendChild(evt);

            evt.Attributes.Append(Doc.CreateAttributeWithValue("source", source));
        }

        public static LeoXmlEvent Create(string source)
        {
            return new LeoXmlEvent(source);
        }

        public void ReportEventXML(D7LOGSeverity severity, string appName = null)
        {
            if (appName == null)
            {
                appName = Source;
            }

            string evt = Doc.OuterXml;

            if (Environment.Is64BitProcess)
            {
                IQLETransmitter qle = new QLETransmitter();
                qle.ReportEventXML(appName, (short) severity, evt);
            }
            else
            {
                IQLETransmitter d7qle = null;
                ICnDwow64 o = null;

                try
                {
                    var g = new Guid("DB758A94-E7B5-4C43-A0D2-D91D14AE5203");
                    Type typ = Type.GetTypeFromCLSID(g);

                    o = (CnDwow64XO)Activator.CreateInstance(typ);

                    d7qle = (IQLETransmitter)(dynamic)o.CreateInstance("d7QLETransmitter.QLETransmitter.1", 1);

                    d7qle.ReportEventXML(appName, (short) severity, evt);

                }
                finally
                {
                    // Final release in the finally block frees the COM objects even when creation
                    // or reporting throws. The null checks cover a failure before either object
                    // was obtained.
                    if (d7qle != null)
                        Marshal.FinalReleaseComObject(d7qle);
                    if (o != null)
                        Marshal.FinalReleaseComObject(o);
                }
            }
        }
    }
}
