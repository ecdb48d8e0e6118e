/*
 * Searches one namespace's schemas for the first simple type whose element path matches a regular
 * expression and returns its restriction, stopping the walk at that match.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services.Description;
using System.Xml.Schema;

namespace ZalviRo.Web.Services.Client.Schema
{
    public class __TO_REMOVE_FindSimpleTypeRestrictionSchemaBrowser : SchemaBrowser
    {

        private string pathToFind;
        private Regex regex;
        private XmlSchemaSimpleTypeRestriction foundRestriction;
        public __TO_REMOVE_FindSimpleTypeRestrictionSchemaBrowser(ServiceDescription sd) : base(sd) { }

        /// <summary>
        /// path is a regex pattern rather than a literal and may match anywhere, so "Item" matches
        /// "Order.Item[].Price". A null result means no match, or a matching type without a
        /// restriction.
        /// </summary>
        public XmlSchemaSimpleTypeRestriction FindRestriction(string nameSpace, string path)
        {
            foundRestriction = null;
            this.pathToFind = path;
            this.regex = new Regex(pathToFind);

            foreach (XmlSchema schema in sd.Types.Schemas.AsQueryable<XmlSchema>().Where(schema => schema.TargetNamespace == nameSpace))
            {
                manageOneSchema(schema);
                if (stopBrowsing) break;
            }
            return foundRestriction;

        }

        protected override void manageSimpleType(XmlSchemaObject schemaObject)
        {
            bool found = false;
            string elementsStackString = base.elementsStack.ToString();
            Match match = this.regex.Match(elementsStackString);
            // Any successful match sets stopBrowsing, even when the type has no restriction; types
            // that do not match get the base handling.
            if (match != null && match.Captures != null && match.Captures.Count > 0)
            {
                found = true;
                stopBrowsing = true;
                XmlSchemaSimpleType schemaSimpleType = (XmlSchemaSimpleType)schemaObject;
                if (schemaSimpleType.Content != null)
                {
                    XmlSchemaSimpleTypeContent content = schemaSimpleType.Content;
                    if (content is XmlSchemaSimpleTypeRestriction)
                    {
                        foundRestriction = (XmlSchemaSimpleTypeRestriction)content;
                    }
                }
            }
            if (!found)
            {
                base.manageSimpleType(schemaObject);
            }
        }
    }
}
