/*
 * Walks the XML schemas of a ServiceDescription depth-first, going from elements into complex
 * types through their all or sequence particles. Each simple type, and each element type that is
 * neither complex nor simple, goes to a virtual hook that subclasses override to collect results.
 * Hooks read elementsStack, scoped around each element's handling, as the current path.
 * complexTypesInPath keeps the walk from looping on recursive types. A hook may set stopBrowsing
 * to end the remaining loops early.
 */
using System.Collections.Generic;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Schema;

namespace ZalviRo.Web.Services.Client.Schema
{
	/// <summary>
	/// 325
	/// </summary>
	public class SchemaBrowser
	{
		/// <summary>
		/// Checked before each schema, each collection item and each facet.
		/// </summary>
		protected bool stopBrowsing = false;

		protected ServiceDescription sd;
		public SchemaBrowser(ServiceDescription sd)
		{
			this.sd = sd;
		}

		/// <summary>
		/// Start to go throug the global types
		/// </summary>
		public void Go()
		{
			// Visits every schema whatever its namespace; subclasses instead call manageOneSchema
			// on a filtered set.
			foreach (XmlSchema schema in sd.Types.Schemas)
			{
				using (new dordelix.Diagnostics.SetResetIndent())
				{
					DebugWriteLine("TargetNameSpace: " + schema.TargetNamespace);
					manageOneSchema(schema);
				}
				if (stopBrowsing)
					break;
			}
		}

		/// <summary>
		/// ToString lists elements outermost first. For example, Order, then Item with maxOccurs 5,
		/// then Price gives "Order.Item[].Price"; dots inside a name become '·' so they are not
		/// read as separators.
		/// </summary>
		protected ElementsStack elementsStack = new ElementsStack();

		// Complex types currently being walked below the current position.
		private readonly List<XmlSchemaType> complexTypesInPath = new List<XmlSchemaType>();

		// Manage all operations in one WSDL file
		// Corresponds to: WSDL liste des opérations disponibles 308
		// 
		protected virtual void manageOneSchema(XmlSchema schema)
		{
			// Only the schema's top-level Items are walked; includes and imports are held
			// elsewhere in XmlSchema and are not followed here.
			XmlSchemaObjectCollection items = schema.Items;
			manageXmlSchemaObjectCollection(items, schema);
		}

		// This method manages and discards all non XmlSchemaElements in the schema.
		protected virtual void manageXmlSchemaObjectCollection(XmlSchemaObjectCollection items, XmlSchemaObject parent)
		{
			using (new dordelix.Diagnostics.SetResetIndent())
			{
				int iIndex = 0;
				foreach (XmlSchemaObject schemaObject in items)
				{
					if (stopBrowsing)
						break;

					if (schemaObject is XmlSchemaElement)
					{
						manageElement(schemaObject);
					}
					else if (schemaObject is XmlSchemaComplexType)
					{
						manageComplexType(schemaObject, parent);
					}
					else if (schemaObject is XmlSchemaSimpleType)
					{
						manageSimpleType(schemaObject);
					}
					else
					{
						// We do not want to manage these schema object. However, there is usually a handling, too.
						// e.g. XmlSchemaAttribute, which is a XmlReferencableSchemaObject
					}
					iIndex++;
				}
			}
		}

		/// <summary>
		/// Returns early for elements without a Name, such as references to a global element, and
		/// for elements whose Constraints is null.
		/// </summary>
		protected virtual void manageElement(XmlSchemaObject schemaObject)
		{
			using (new dordelix.Diagnostics.SetResetIndent())
			{
				XmlSchemaElement element = (XmlSchemaElement)schemaObject;

				// 361
				if (element == null) return;

				// 365
				if (element.Name == null) return;
				// 1122
				if (element.Constraints == null) return;

				DebugWriteLine("element: " + element.Name + " [" + elementsStack.ToString() + "]");

				// 375
				using (new dordelix.Collections.PushPopStack<XmlSchemaElement>(this.elementsStack, element))
				{
					// ElementSchemaType is a post-compilation property; when it is null, the
					// element goes to the type name branch.
					XmlSchemaType itemSchemaType = element.ElementSchemaType;
					if (itemSchemaType is XmlSchemaComplexType)
					{
						// 378
						if (complexTypesInPath.Contains(itemSchemaType)) return;
						complexTypesInPath.Add(itemSchemaType);
						try
						{
							manageComplexType(itemSchemaType, element);
						}
						finally
						{
							complexTypesInPath.Remove(itemSchemaType);
						}
					}
					else if (itemSchemaType is XmlSchemaSimpleType)
					{
						// 381
						manageSimpleType(itemSchemaType);
					}
					else
					{
						// 385
						XmlQualifiedName xmlQualifiedName = element.SchemaTypeName;
						manageSchemaTypeName(element, xmlQualifiedName);
					}
				}

			}
		}

		// Corresponds to: Einsprungspunkt: Element-Knoten 449
		//					AbapName -> ElementSchemaType
		//					Name -> ElementSchemaType.XmlSchemaComplexType.Name
		//					Type -> ElementSchemaType.XmlSchemaComplexType.Particle
		protected virtual void manageComplexType(XmlSchemaObject schemaObject, XmlSchemaObject parent)
		{
			using (new dordelix.Diagnostics.SetResetIndent())
			{
				// 451
				XmlSchemaComplexType schemaComplexType = (XmlSchemaComplexType)schemaObject;

				DebugWrite("complexType:" + schemaComplexType.Name);

				XmlSchemaDatatype xmlSchemaDatatype = schemaComplexType.Datatype;
				if (xmlSchemaDatatype != null)
				{
					DebugWrite("\t ; xmlTypeCode = " + xmlSchemaDatatype.TypeCode.ToString());
				}
				DebugWriteLine("");

				XmlSchemaParticle particle = schemaComplexType.Particle;
				if (particle is XmlSchemaAll)
				{
					manageSchemaAll(particle);
				}
				else if (particle is XmlSchemaSequence)
				{
					manageSchemaSequence(particle);
				}
			}
		}

		/// <summary>
		/// The base handling only builds diagnostic text about the type, its parent and the
		/// maxLength, length, pattern, totalDigits and fractionDigits facets; subclasses override
		/// it to collect results.
		/// </summary>
		protected virtual void manageSimpleType(XmlSchemaObject schemaObject)
		{
			using (new dordelix.Diagnostics.SetResetIndent())
			{
				XmlSchemaSimpleType schemaSimpleType = (XmlSchemaSimpleType)schemaObject;

				// 1339
				DebugWrite("simpleType:" + schemaSimpleType.Name);

				XmlSchemaDatatype xmlSchemaDatatype = schemaSimpleType.Datatype;
				// Datatype is checked for null here, as in manageComplexType.
				if (xmlSchemaDatatype != null)
				{
					DebugWriteLine("\t ; xmlTypeCode = " + xmlSchemaDatatype.TypeCode.ToString());
				}

				// 1342
				string sParentName = "<null>";
				if (schemaObject.Parent != null)
				{
					sParentName = schemaObject.Parent.ToString();
					if (schemaObject.Parent is XmlSchemaElement)
					{
						XmlSchemaElement parentElement = (XmlSchemaElement)schemaObject.Parent;
						sParentName = sParentName + "; " + parentElement.Name;
					}
				}
				DebugWriteLine("Parent: " + sParentName);

				// Lists and unions are not examined; only a restriction's facets are.
				if (schemaSimpleType.Content != null)
				{
					XmlSchemaSimpleTypeContent content = schemaSimpleType.Content;
					if (content is XmlSchemaSimpleTypeRestriction)
					{
						// 1350
						XmlSchemaSimpleTypeRestriction xmlSchemaSimpleTypeRestriction = (XmlSchemaSimpleTypeRestriction)content;
						if (xmlSchemaSimpleTypeRestriction.Facets != null)
						{
							foreach (XmlSchemaObject schemaObjectFacet in xmlSchemaSimpleTypeRestriction.Facets)
							{
								if (stopBrowsing)
									break;

								if (schemaObjectFacet is XmlSchemaMaxLengthFacet)
								{
									XmlSchemaMaxLengthFacet xmlSchemaMaxLengthFacet = (XmlSchemaMaxLengthFacet)schemaObjectFacet;
									DebugWriteLine("maxLength:" + xmlSchemaMaxLengthFacet.Value.ToString());
								}
								else if (schemaObjectFacet is XmlSchemaLengthFacet)
								{
									XmlSchemaLengthFacet xmlSchemaLengthFacet = (XmlSchemaLengthFacet)schemaObjectFacet;
									DebugWriteLine("length:" + xmlSchemaLengthFacet.Value.ToString());
								}
								else if (schemaObjectFacet is XmlSchemaPatternFacet)
								{
									XmlSchemaPatternFacet xmlSchemaPatternFacet = (XmlSchemaPatternFacet)schemaObjectFacet;
									DebugWriteLine("pattern:" + xmlSchemaPatternFacet.Value.ToString());
								}
								else if (schemaObjectFacet is XmlSchemaTotalDigitsFacet)
								{
									XmlSchemaTotalDigitsFacet xmlSchemaTotalDigitsFacet = (XmlSchemaTotalDigitsFacet)schemaObjectFacet;
									DebugWriteLine("totalDigits:" + xmlSchemaTotalDigitsFacet.Value.ToString());
								}
								else if (schemaObjectFacet is XmlSchemaFractionDigitsFacet)
								{
									XmlSchemaFractionDigitsFacet xmlSchemaFractionDigitsFacet = (XmlSchemaFractionDigitsFacet)schemaObjectFacet;
									DebugWriteLine("fractionDigits:" + xmlSchemaFractionDigitsFacet.Value.ToString());
								}
								else
								{
									// ignore all other facets
								}

							}
						}
					}
				}
				DebugWriteLine("");
			}
		}

		/// <summary>
		/// Hook for elements whose ElementSchemaType is neither complex nor simple; the base does
		/// nothing.
		/// </summary>
		protected virtual void manageSchemaTypeName(XmlSchemaObject schemaObject, XmlQualifiedName schemaTypeName)
		{

		}

		/// <summary>
		/// particle = all ?
		/// </summary>
		/// <param name="particle"></param>
		protected virtual void manageSchemaAll(XmlSchemaParticle particle)
		{
			using (new dordelix.Diagnostics.SetResetIndent())
			{
				XmlSchemaAll schemaAll = (XmlSchemaAll)particle;

				// 529
				DebugWriteLine("xsd:all");

				XmlSchemaObjectCollection items = schemaAll.Items;
				manageXmlSchemaObjectCollection(items, particle);
			}
		}
		/// <summary>
		/// particle = sequence
		/// </summary>
		/// <param name="particle"></param>
		protected virtual void manageSchemaSequence(XmlSchemaParticle particle)
		{
			using (new dordelix.Diagnostics.SetResetIndent())
			{
				XmlSchemaSequence schemaSequence = (XmlSchemaSequence)particle;

				// 874
				DebugWriteLine("xsd:sequence");

				// Nested particles such as a choice or an inner sequence fall into the passed-over
				// branch of manageXmlSchemaObjectCollection, so only direct children are reached.
				XmlSchemaObjectCollection items = schemaSequence.Items;
				manageXmlSchemaObjectCollection(items, particle);
			}
		}

		private void DebugWrite(string s)
		{
		}
		private void DebugWriteLine(string s)
		{
		}
	}
}
