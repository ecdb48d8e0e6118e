/*
 * Describes a table-like entity as a name, a list of field descriptors and named associations, and
 * turns it into an OData EDM entity type. Field lists come either from an XML data document or
 * from field records already read from a file. Both paths build nullable FieldInfo objects, and
 * FromXMLData wraps them with an entity name. Entity names pass through a process-wide blank
 * replacement held in static state, so EncodedName depends on whatever SetBlankReplacementChar
 * last stored. The extension methods look entities up by exact name, flatten associations, clone
 * fields and map field names to positions.
 */
using ZalviRo.RENRINO.Output.Xml.XmlData;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata.InfraStructure;
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Csdl;
using Microsoft.Data.Edm.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ZalviRo.MS.OData.Metadata
{
	public class EntityTypeInfo : IEntityTypeInfo
	{
		/// <summary>
		/// Treats two entity infos as equal when they share the same Name, so sets and lookups
		/// using it key by name rather than by reference.
		/// </summary>
		public static IEqualityComparer<IEntityTypeInfo> NameEqualityComparer = new EntityTypeNameInfoEqualityComparer();

		public string Name { get; set; }

		/// <summary>
		/// Getter and setter translate through the static replacement: with the default
		/// single-space replacement both leave the name unchanged, and with "_" set, Name "Sales
		/// Order" reads back as "Sales_Order".
		/// </summary>
		public string EncodedName
		{
			get { return EncodeName(Name); }
			set { Name = DecodeName(value); }
		}

		public EntityFlags EntityFlags { get; set; }
		public ICachingBehavior CachingBehavior { get; set; }
		public DateTime? CreationTimeUTC { get; set; }
		public IList<IFieldInfo> Fields { get; set; }
		public IDictionary<string, Association> Associations { get; set; }

		const string _fakeXmlData = @"<data>
	<fields>
		<field>
			<name>ID</name>
			<type>integer</type>
			<len>4</len>
		</field>
	</fields>
	<rows>
		<row>
			<value>1</value>
		</row>
	</rows>
</data>
";

		/// <summary>
		/// Default replacement is a space, so encoding leaves names unchanged until
		/// SetBlankReplacementChar is called.
		/// </summary>
		static EntityTypeInfo()
		{
			BlankReplacementChar = " ";
		}

		public static void SetBlankReplacementChar(string s)
		{
			BlankReplacementChar = s;
		}

		public static string BlankReplacementChar { get; private set; }

		public EntityTypeInfo(string name, IList<IFieldInfo> fields)
			: this()
		{
			Name = name;
			Fields = fields;
		}

		/// <summary>
		/// Associations starts empty so ToString and association walks can read it; Fields stays
		/// null until assigned and must be set before ToString or ToEdmEntityType is called.
		/// </summary>
		public EntityTypeInfo()
		{
			Associations = new Dictionary<string, Association>();
		}

		public static string EncodeName(string name)
		{
			if (name == null) return null;
			return name.Replace(" ", BlankReplacementChar);
		}

		/// <summary>
		/// Every occurrence of the replacement text turns back into a space, including occurrences
		/// already present in the original name, so with "_" as the replacement "A_B" decodes to "A
		/// B".
		/// </summary>
		public static string DecodeName(string name)
		{
			if (name == null) return null;
			return name.Replace(BlankReplacementChar, " ");
		}

		EdmEntityType GetEdmEntityType(IModelInternal iGetEdmEntityType, string entityName)
		{
			if (iGetEdmEntityType == null) throw new Exception("Can't get an EdmEntityType for [" + entityName + "] because an IGetEdmEntityType has not been provided.");
			return iGetEdmEntityType.GetEdmEntityType(entityName, true /*autoCreate*/, true /*throwIfNotFound*/);
		}

		public EdmEntityType ToEdmEntityType(string nameSpace, IModelInternal iGetEdmEntityType = null)
		{
			var edmEntityType = new EdmEntityType(nameSpace, EncodedName);
			List<EdmStructuralProperty> keys = new List<EdmStructuralProperty>();

			// Copies the field list so inserting the fake key leaves Fields itself unchanged; the
			// shared FakeKey goes first, so the EDM property order is FakeKey followed by the
			// declared fields.
			var fields = Fields.ToList();
			if (KeyFieldInfo.FakeKeyEnabled) fields.Insert(0, KeyFieldInfo.FakeKey); // Add a fake key as required by OData to be able to use .Aggregate() later
			foreach (var field in fields)
			{
				var edmField = edmEntityType.AddStructuralProperty(field.EncodedName, field.Type);
				// Only KeyFieldInfo instances become keys; with the fake key off and no key
				// fields, AddKeys is skipped and the type has no key.
				if (field is KeyFieldInfo) keys.Add(edmField);
			}
			if (keys.Count > 0) edmEntityType.AddKeys(keys);

			return edmEntityType;
		}

		public static List<IFieldInfo> GetFieldsFromXMLData(XmlDocument doc)
		{
			var fields = new List<IFieldInfo>();
			var dataNodes = doc.SelectNodes("/data/fields/field");
			foreach (XmlElement d in dataNodes)
			{
				// The name and type children are required: SelectSingleNode returns null when one
				// is absent, and reading InnerText then throws.
				var name = d.SelectSingleNode("name").InnerText;
				var type = d.SelectSingleNode("type").InnerText;
				var lenNode = d.SelectSingleNode("len");
				var decNode = d.SelectSingleNode("dec");

				// Prefixing "0" lets an empty len or dec element parse as 0, while "4" becomes
				// "04" and parses as 4; a missing element also gives 0.
				var len = lenNode == null ? 0 : Int32.Parse("0" + lenNode.InnerText);
				var dec = decNode == null ? 0 : Int32.Parse("0" + decNode.InnerText);

				fields.Add(new FieldInfo() { Name = name, DdiType = XmlDataTypes.ToDdiType(type, true), Length = len, Scale = dec, Nullable = true });
			}
			return fields;
		}

		public static List<IFieldInfo> GetFieldsFromXMLData(IEnumerable<XmlDataField> xmlDataFields)
		{
			// Mirrors the XmlDocument overload for already parsed records: an absent Len or Dec
			// becomes 0, and every field is marked nullable.
			var fields = xmlDataFields.Select(data => (IFieldInfo)new FieldInfo()
			{
				Name = data.Name,
				DdiType = XmlDataTypes.ToDdiType(data.Type, true),
				Length = data.Len ?? 0,
				Scale = data.Dec ?? 0,
				Nullable = true
			}).ToList();

			return fields;
		}

		public static EntityTypeInfo FromXMLData(string entityName, XmlDocument doc)
		{
			var fields = GetFieldsFromXMLData(doc);
			var data = new EntityTypeInfo() { Name = entityName, Fields = fields };
			return data;
		}

		public static EntityTypeInfo FromXMLData(string entityName, string xmlDataFilePath)
		{
			var fields = GetFieldsFromXMLData(XmlDataReader.GetFields(xmlDataFilePath));
			var data = new EntityTypeInfo() { Name = entityName, Fields = fields };
			return data;
		}

		/// <summary>
		/// Builds an entity with a single field ID of XML type integer and length 4 from the
		/// embedded sample document; its rows section is not read.
		/// </summary>
		public static EntityTypeInfo GenerateFake(string entityName)
		{
			var doc = new XmlDocument();
			doc.LoadXml(_fakeXmlData);
			return FromXMLData(entityName, doc);
		}

		public override string ToString()
		{
			var sb = Name + " (" + Fields.Count + " fields, " + Associations.Count + " associations)";
			return sb;
		}

	}

	class EntityTypeNameInfoEqualityComparer : IEqualityComparer<IEntityTypeInfo>
	{
		/// <summary>
		/// The same reference, including both null, is equal; one null and one non-null is not;
		/// otherwise only the names are compared, case-sensitively.
		/// </summary>
		public bool Equals(IEntityTypeInfo x, IEntityTypeInfo y)
		{
			if (x == y) return true;
			if (x != null && y != null)
			{
				return x.Name == y.Name;
			}
			return false;
		}

		public int GetHashCode(IEntityTypeInfo obj)
		{
			// Hashes by Name alone so the hash agrees with Equals.
			return obj.Name.GetHashCode();
		}
	}

	public static class Extensions
	{
		public static IEntityTypeInfo FindEntityTypeInfo(this IEntityTypeInfo[] entitiesTypeInfo, string entityName, bool throwIfNotFound = true)
		{
			// Returns the first entity whose Name matches exactly and case-sensitively; with no
			// match the result is null.
			var result = entitiesTypeInfo.Where(data => data.Name == entityName).FirstOrDefault();
			if (entitiesTypeInfo == null) { if (throwIfNotFound) throw new Exception("EntityTypeInfo for [" + entityName + "] not found."); }
			return result;
		}

		public static IEntityTypeInfo FindEntityTypeInfo(this IList<IEntityTypeInfo> entitiesTypeInfo, string entityName, bool throwIfNotFound = true)
		{
			var result = entitiesTypeInfo.Where(data => data.Name == entityName).FirstOrDefault();
			if (entitiesTypeInfo == null) { if (throwIfNotFound) throw new Exception("EntityTypeInfo for [" + entityName + "] not found."); }
			return result;
		}

		public static IList<Association> ToAssociationsList(this IList<IEntityTypeInfo> entitiesTypeInfo)
		{
			var associations = new List<Association>();
			foreach (var entity in entitiesTypeInfo)
			{
				associations.AddRange(entity.Associations.Values);
			}
			return associations;
		}

		public static FieldInfo[] ToFieldsInfo(this IFieldInfo[] fields)
		{
			// Each element is cloned, so edits to the returned array leave the originals
			// untouched; KeyFieldInfo clones stay KeyFieldInfo because Clone is virtual.
			var clonedFields = fields.Select(data => (FieldInfo)data.Clone()).ToArray();
			return clonedFields;
		}

		public static IDictionary<string, int> GetFieldsIndex(this IEntityTypeInfo entity)
		{
			// Keys ignore case, so two fields named "Id" and "ID" make Add throw
			// ArgumentException; each value is the field's zero-based position in Fields.
			var indexes = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
			int i = 0;
			foreach (var field in entity.Fields)
			{
				indexes.Add(field.Name, i++);
			}
			return indexes;
		}
	}

}
