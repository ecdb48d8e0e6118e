/*
 * Builds XML audit events for security changes and reports them through the LeoXmlEvent base. Two
 * helpers create an element holding text or an attribute holding a value. SecureLeoXmlEvent fills
 * the base document's event root with id and severity attributes, a time block, and a description
 * of connection, user, action, item type and optional details. The caller then calls
 * ReportEventXML.
 */
using System;
using System.Linq;
using System.Xml;
using ZalviRo.LEO;
using static ZalviRo.Driver.WCF.Secure.SecureLeoXmlEvent;

namespace ZalviRo.Driver.WCF.Secure
{
    static public class Extensions
    {
        /// <summary>
        /// Neither helper attaches the node it creates; the caller must append it to a parent.
        /// </summary>
        static public System.Xml.XmlElement CreateElementWithInnerText( this XmlDocument doc, string name, string innerText )
        {
            XmlElement e = doc.CreateElement( name );
            e.InnerText = innerText;
            return e;
        }

        static public System.Xml.XmlAttribute CreateAttributeWithValue( this XmlDocument doc, string name, string value )
        {
            XmlAttribute e = doc.CreateAttribute( name );
            e.Value = value;
            return e;
        }
    }

    internal class SecureLeoXmlEvent : LeoXmlEvent
    {
        public SecureLeoXmlEvent( int id, DateTime dt, string user, string cnxId, SecureAction action, SecureItemType itemType, string itemName, string itemProperty = null, string error = null, D7LOGSeverity severity =  D7LOGSeverity.D7LOG_INFO) : base(Source)
        {
            // Relies on the base constructor having put a root event element in Doc; if it is
            // missing, node is null and the next line throws.
            System.Xml.XmlNode node = Doc.SelectSingleNode("/event");
            node.Attributes.Append(Extensions.CreateAttributeWithValue(Doc, "id", id.ToString()));
            // Severity is written as its underlying number, not its name.
            node.Attributes.Append(Extensions.CreateAttributeWithValue(Doc, "type", ((short)severity).ToString()));

            XmlElement time = Extensions.CreateElementWithInnerText( Doc, "time", dt.ToString("yyyy-MM-dd HH:mm:ss") );
            TimeSpan localoffset = TimeZoneInfo.Local.GetUtcOffset( dt );
            // Local UTC offset for dt, with hours and minutes each padded to two digits: +1h gives
            // "0100" and +5h30 gives "0530", while a negative offset puts a minus sign on each
            // part.
            string toffset = localoffset.Hours.ToString( "00" ) + localoffset.Minutes.ToString( "00" );
            time.Attributes.Append( Extensions.CreateAttributeWithValue( Doc, "localoffsethour", toffset.ToString() ) );
            time.Attributes.Append( Extensions.CreateAttributeWithValue( Doc, "tickcount", Environment.TickCount.ToString() ) );
            node.AppendChild(time);

            System.Xml.XmlElement description = Doc.CreateElement("description");
            node.AppendChild(description);

            XmlElement cnx = Doc.CreateElement( "connection" );
            description.AppendChild( cnx );
            cnx.AppendChild( Extensions.CreateElementWithInnerText( Doc, "id", cnxId ) );

            description.AppendChild(Extensions.CreateElementWithInnerText(Doc, "user", user));
            description.AppendChild(Extensions.CreateElementWithInnerText(Doc, "sec_action", action.ToString()));
            description.AppendChild(Extensions.CreateElementWithInnerText(Doc, "sec_itemtype", itemType.ToString()));
            // Null optional values leave their element out entirely, but an empty string still
            // produces an empty element.
            if (itemName != null)
                description.AppendChild(Extensions.CreateElementWithInnerText(Doc, "sec_itemname", itemName));
            if (itemProperty != null)
                description.AppendChild(Extensions.CreateElementWithInnerText(Doc, "sec_itemproperty", itemProperty));
            if (error != null)
                description.AppendChild(Extensions.CreateElementWithInnerText(Doc, "error", error));
        }

        /// <summary>
        /// Reports with its own severity, default info, which is separate from the one stored in
        /// the type attribute, and passes null as the base's second argument.
        /// </summary>
        public void ReportEventXML( D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO ) { base.ReportEventXML( severity, null ); }

        public static bool DisableLEO { get; set; }

        /// <summary>
        /// The member names, not the numbers, of SecureAction and SecureItemType reach sec_action
        /// and sec_itemtype through ToString, so renaming a member changes the logged text.
        /// </summary>
        public enum SecureAction
        {
            Create = 1,
            Update = 2,
            Delete = 3,
            Restore = 4,
            ApplySecurity = 5,
            SaveBackup = 6,
            RestoreBackup = 7,
        };

        public enum SecureItemType
        {
            None = 0,
            User = 1,
            Group = 2,
            Property = 3,
            Menu = 4,
            Company = 5,
            Right = 6
        }

        public static int SECURE_CHANGE_EVENTID = 1200;

        public const string Source = "Secure";
    }
}
