/*
 * Contract for finding a menu item's XML node and comment by id.
 */
using System.Xml;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    public interface IMenuItemsHelper
    {
        XmlNode GetXmlNode(string id);
        string GetComment(string id);
    }
}
