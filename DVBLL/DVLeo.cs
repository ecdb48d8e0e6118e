using System;
using System.Xml;
using ZalviRo.Core.Xml;
using ZalviRo.LEO;

namespace DVBLL
{
    /// <summary>An access of the portal to a menu item, as the access log (Leo) records it.</summary>
    public class DVLeoItemAccessParam
    {
        public DateTime Time { get; set; }
        public string User { get; set; }
        public string IP { get; set; }
        public string CnxID { get; set; }
        public string MenuID { get; set; }
        public string MenuItemID { get; set; }
        public string MenuItemPath { get; set; }
        public string MenuItemName { get; set; }
        public string MenuItemType { get; set; }
        public string Url { get; set; }
    }

    /// <summary>The portal's events to the product's event log (057's LeoXmlEvent, through the QLE transmitter).</summary>
    public static class DVLeo
    {
        public const string Source = "DVWEB";

        public static void SendLeoMenuItemAccess(DVLeoItemAccessParam param)
        {
            LeoXmlEvent leo = new LeoXmlEvent(Source);
            XmlElement access = leo.Doc.CreateElement("menuitemaccess");
            leo.Doc.DocumentElement.AppendChild(access);
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("time", param.Time.ToUniversalTime().ToString("o")));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("user", param.User ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("ip", param.IP ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("cnxid", param.CnxID ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("menuid", param.MenuID ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("menuitemid", param.MenuItemID ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("menuitempath", param.MenuItemPath ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("menuitemname", param.MenuItemName ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("menuitemtype", param.MenuItemType ?? string.Empty));
            access.Attributes.Append(leo.Doc.CreateAttributeWithValue("url", param.Url ?? string.Empty));
            leo.ReportEventXML(D7LOGSeverity.D7LOG_INFO);
        }
    }
}
