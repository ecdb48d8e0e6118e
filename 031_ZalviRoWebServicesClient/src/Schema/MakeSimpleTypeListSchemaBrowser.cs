/*
 * Walks the schemas of one target namespace and lists, with the current element path, each simple
 * type the base walk reaches and each named type of an element whose schema type is neither
 * complex nor simple.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Schema;

namespace ZalviRo.Web.Services.Client.Schema
{
	/// <summary>
	/// 350
	/// </summary>
	public class MakeSimpleTypeListSchemaBrowser : SchemaBrowser
	{
		public MakeSimpleTypeListSchemaBrowser(ServiceDescription sd) : base(sd) { }

		private List<PathAndSimpleType> list;
		public List<PathAndSimpleType> Go(string nameSpace)
		{
			list = new List<PathAndSimpleType>();
			// Schemas are selected by equality of TargetNamespace, so null selects schemas without
			// a target namespace; the list is rebuilt on every call.
			foreach (XmlSchema schema in sd.Types.Schemas.AsQueryable<XmlSchema>().Where(schema => schema.TargetNamespace == nameSpace))
			{
				manageOneSchema(schema);
				if (stopBrowsing)
					break;
			}
			return list;

		}

		/// <summary>
		/// Does not call the base, so it only records the entry, leaving SchemaTypeName unset.
		/// </summary>
		protected override void manageSimpleType(XmlSchemaObject schemaObject)
		{
			XmlSchemaSimpleType schemaSimpleType = (XmlSchemaSimpleType)schemaObject;
			list.Add(new PathAndSimpleType
			{
				Path = base.elementsStack.ToString(),
				SimpleType = schemaSimpleType
			});

		}

		protected override void manageSchemaTypeName(XmlSchemaObject schemaObject, XmlQualifiedName schemaTypeName)
		{
			if (null != schemaTypeName)
			{
				list.Add(new PathAndSimpleType { Path = base.elementsStack.ToString(), SchemaTypeName = schemaTypeName });
			}
		}


	}
}
