/*
 * Small helpers that create XmlDocument nodes with content and read the inner markup of an XNode.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalviRo.Core.Xml {
    public static class Extensions {
        public static XmlElement CreateElementWithInnerText( this XmlDocument doc, string name, string innerText) {
            // The element belongs to doc but is not inserted; the caller must append it. InnerText
            // escapes markup characters.
            XmlElement el = doc.CreateElement( name);
            el.InnerText = innerText;
            return el;
        }
        public static XmlAttribute CreateAttributeWithValue( this XmlDocument doc, string name, string value) {
            XmlAttribute attr = doc.CreateAttribute( name);
            attr.Value = value;
            return attr;
        }

        public static string InnerXml( this XNode node) {
            using( var reader = node.CreateReader()) {
                // MoveToContent positions the reader on the element, and ReadInnerXml returns its
                // children's markup without the element's own tags.
                reader.MoveToContent();
                return reader.ReadInnerXml();
            }
        }
    }
}
