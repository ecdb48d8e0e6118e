/*
 * Builds the XML document for one LEO event of source "CnDOData", stamping the numeric event id
 * and the severity, cast to short, as attributes of the /event root.
 */
using System.Xml;
using ZalviRo.Core.Xml;

namespace BelmeZa.Leo
{
	//
	// OData LEO XML document.
	//
	class ODataLeoXmlEvent : ZalviRo.LEO.LeoXmlEvent
	{
		public const string Source = "CnDOData";

		public ODataLeoXmlEvent(int id, ZalviRo.LEO.D7LOGSeverity severity = ZalviRo.LEO.D7LOGSeverity.LOG_INFORMATION)
			: base("CnDOData")
		{
			XmlNode root = Doc.SelectSingleNode("/event");
			root.Attributes.Append(Doc.CreateAttributeWithValue("id", id.ToString()));
			root.Attributes.Append(Doc.CreateAttributeWithValue("type", ((short)severity).ToString()));
		}
	}
}
