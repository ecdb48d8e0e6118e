/*
 * An event document tagged with the fixed source name. The constructor adds id and type attributes
 * to the root event element it selects, and type is the severity's numeric value.
 */
using ZalviRo.Core.Xml;
using ZalviRo.LEO;
using System.Xml;

namespace BelmeZa.Leo
{
    class ODataLeoXmlEvent : LeoXmlEvent
    {
        public const string Source = "CnDOData";

        public ODataLeoXmlEvent(int id, D7LOGSeverity severity = D7LOGSeverity.D7LOG_INFO)
            : base(Source)
        {
            XmlNode node = base.Doc.SelectSingleNode("/event");

            node.Attributes.Append(Doc.CreateAttributeWithValue("id", id.ToString()));

            node.Attributes.Append(Doc.CreateAttributeWithValue("type", ((short)severity).ToString()));
        }
    }
}
