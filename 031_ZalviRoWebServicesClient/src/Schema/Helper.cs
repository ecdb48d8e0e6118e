/*
 * Pulls the restriction of a simple type out of a PathAndSimpleType entry.
 */
using System.Web.Services.Description;
using System.Xml.Schema;

namespace ZalviRo.Web.Services.Client.Schema
{
    /// <summary>
    /// Helper class.
    /// </summary>
    /// <seealso cref="Protocols.Rfc.ClientProxyCSharpGenerator" />
    /// <seealso cref="SchemaBrowser" />
    public static class Helper
    {
        /// <summary>
        /// Gets a restriction object.
        /// </summary>
        /// <param name="pathAndSimpleTypeInfo">The path and simple type information.</param>
        /// <returns></returns>
        public static XmlSchemaSimpleTypeRestriction GetRestriction(PathAndSimpleType pathAndSimpleTypeInfo)
        {
            // Stays null when the entry or its SimpleType is null, when the type has no content,
            // or when the content is a list or union rather than a restriction, as for an entry
            // that carries only SchemaTypeName.
            XmlSchemaSimpleTypeRestriction restriction = null;
            if (pathAndSimpleTypeInfo != null)
            {
                XmlSchemaSimpleType schemaSimpleType = pathAndSimpleTypeInfo.SimpleType;
                if (schemaSimpleType != null && schemaSimpleType.Content != null)
                {
                    XmlSchemaSimpleTypeContent content = schemaSimpleType.Content;
                    if (content is XmlSchemaSimpleTypeRestriction)
                    {
                        restriction = (XmlSchemaSimpleTypeRestriction)content;
                    }
                }
            }
            return restriction;
        }

    }
}
