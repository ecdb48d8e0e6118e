/*
 * Serializes a flags value and a secure user id into a single-line nativeSqlOptions XML element,
 * with no declaration and no namespace attributes. For example, flags 3 and id "abc" give
 * <nativeSqlOptions><flags>3</flags><secureUserId>abc</secureUserId></nativeSqlOptions>.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
    [XmlRoot("nativeSqlOptions")]
    public class NativeSqlOptions
    {
        [XmlElement("flags")]
        public int Flags { get; set; }

        [XmlElement("secureUserId")]
        public string SecureUserId { get; set; } = string.Empty;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to handle the type.
        /// </summary>
        public NativeSqlOptions() { }

        public NativeSqlOptions(int flags, string secureUserId)
        {
            this.Flags = flags;
            this.SecureUserId = secureUserId;
        }

        public string ToXml()
        {
            XmlWriterSettings settings = new XmlWriterSettings {
                OmitXmlDeclaration = true,
                Indent = false
            };
            XmlSerializer serializer = new XmlSerializer(typeof(NativeSqlOptions));
            var sb = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(sb, settings))
            {
                // The empty namespace entry stops the serializer from adding its default xmlns
                // attributes.
                serializer.Serialize(xmlWriter, this, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            }

            return sb.ToString();
        }
    }
}
