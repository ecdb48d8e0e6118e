/*
 * Holds an element path and, as filled by the schema walk, either a simple type or a schema type
 * name.
 */
using System.Xml;
using System.Xml.Schema;

namespace ZalviRo.Web.Services.Client.Schema
{
    public class PathAndSimpleType
    {
        public string Path { get; set; }
        public XmlSchemaSimpleType SimpleType { get; set; }
        public XmlQualifiedName SchemaTypeName { get; set; }
    }
}
