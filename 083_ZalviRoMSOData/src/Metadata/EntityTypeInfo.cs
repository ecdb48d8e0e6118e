using ZalviRo.Linq.Dynamic;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata.InfraStructure;

using Microsoft.Data.Edm.Library;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace ZalviRo.MS.OData.Metadata
{
    /// <summary>
    /// A class to encapsulate an entities name and his fields.
    /// </summary>
    public class EntityTypeInfo : IEntityTypeInfo
    {
        /// <summary>
        /// Compare EntityTypeInfo instances by name.
        /// </summary>
        public static IEqualityComparer<IEntityTypeInfo> NameEqualityComparer = new EntityTypeNameInfoEqualityComparer();

        /// <summary>
        /// Minimal layout: one integer field ID with length 4 and one row. GenerateFake builds its
        /// entity from it.
        /// </summary>
        private static string _fakeXmlData = @"<data>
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
        /// Will eventualy return a EdmEntityType if a iGetEdmEntityType is passed as parameter.
        /// </summary>
        /// <param name="iGetEdmEntityType">Used for getting a EntityType.</param>
        /// <returns>An EdmEntityType instance.</returns>
        private EdmEntityType GetEdmEntityType(IModelInternal iGetEdmEntityType, string entityName)
        {
            // Fails with the entity name in the message rather than returning null.
            if (iGetEdmEntityType == null)
                throw new Exception("Can't get an EdmEntityType for [" + entityName + "] because an IGetEdmEntityType has not been provided.");
            return iGetEdmEntityType.GetEdmEntityType(entityName, autoCreate: true);
        }
        /// <summary>
        /// Convert to EdmEntityType. Later property Key is set externally because depends on number of IEntitiesTypesInfo in IModel.
        /// </summary>
        /// <param name="nameSpace">Odata NameSpace.</param>
        /// <param name="iGetEdmEntityType">To get the EdmEntityType for complex types of related entities types.</param>
        /// <returns>An Edm EntityTypeInfo</returns>
        public EdmEntityType ToEdmEntityType(string nameSpace, IModelInternal iGetEdmEntityType = null)
        {
            // Entity names use the blank replacement of this class, not the "_xHHHH_" encoding
            // used for fields.
            var entityName = EncodedName;
            var edmEntity = new EdmEntityType(nameSpace, entityName);

            List<EdmStructuralProperty> keysList = new List<EdmStructuralProperty>();

            // A copy, so inserting the fake key leaves Fields unchanged.
            var fieldsList = Fields.ToList<IFieldInfo>();
            // The fake key goes at position 0, ahead of every real field.
            if (KeyFieldInfo.FakeKeyEnabled)
                fieldsList.Insert( 0, KeyFieldInfo.FakeKey);

            foreach (var field in fieldsList)
            {
                // Fields with spaces appear under encoded names such as "Unit_x0020_Price".
                var p = edmEntity.AddStructuralProperty(field.EncodedName, field.Type);
                // Only KeyFieldInfo instances become keys.
                if (field is KeyFieldInfo )
                    keysList.Add(p);
                
            }

            // AddKeys runs only when at least one key field exists. Otherwise the entity is
            // returned without keys.
            if (keysList.Count > 0)
                edmEntity.AddKeys(keysList);
            return edmEntity;
        }
        /// <summary>
        /// Convert and XmlData to a list of Fields.
        /// </summary>
        /// <param name="doc">A LoadedXmlDocument.</param>
        /// <returns>A list of FieldInfo instances.</returns>
        public static List<IFieldInfo> GetFieldsFromXMLData(XmlDocument doc)
        {
            List<IFieldInfo> fields = new List<IFieldInfo>();
            // Each field element needs "name" and "type" children. Without one of them, reading
            // InnerText throws.
            var fieldNodes = doc.SelectNodes("/data/fields/field");

            foreach (XmlElement fx in fieldNodes)
            {
                var fieldName = fx.SelectSingleNode("name").InnerText;
                var fieldType = fx.SelectSingleNode("type").InnerText;
                var lenNode = fx.SelectSingleNode("len");
                var decNode = fx.SelectSingleNode("dec");
                // The "0" prefix makes empty text parse as 0, and "12" becomes "012" = 12. A
                // missing element also gives 0, and non-digit text throws FormatException.
                int len = int.Parse("0" + (lenNode == null ? "0" : lenNode.InnerText)),
                    scale = int.Parse("0" + (decNode == null ? "0" : decNode.InnerText));

                // Every field is marked nullable whatever the layout says.
                fields.Add(new FieldInfo() { Name = fieldName, DdiType = XmlDataTypes.ToDdiType(fieldType), Length = len, Scale = scale , Nullable=true });
            }
            return fields;
        }

        /// <summary>
        /// Convert and XmlData to a list of Fields.
        /// </summary>
        /// <param name="xmlDataFields">The XmlData fields.</param>
        /// <returns>A list of FieldInfo instances.</returns>
        public static List<IFieldInfo> GetFieldsFromXMLData(IEnumerable<XmlDataField> xmlDataFields)
        {
            // Same rules as the XmlDocument overload: a missing Len or Dec becomes 0, and all
            // fields are nullable.
            List<IFieldInfo> fields = xmlDataFields.Select(data => new FieldInfo()
                                       { Name = data.Name, DdiType = XmlDataTypes.ToDdiType(data.Type), Length = data.Len ?? 0, Scale = data.Dec ?? 0, Nullable = true }
                                        ).ToList<IFieldInfo>();
            return fields;
        }

        /// <summary>
        /// Create an EntityTypeInfo instance from an Xml encoded Ddi structured data.
        /// </summary>
        /// <param name="entityName">A data source name (a query name, or a table name).</param>
        /// <param name="doc">A XmlData document.</param>
        /// <returns>An EntityTypeInfo with entityName name and fields list as parsed from XmlData.</returns>
        public static EntityTypeInfo FromXMLData(string entityName, XmlDocument doc)
        {
            List<IFieldInfo> fields = GetFieldsFromXMLData(doc);
            return new EntityTypeInfo() { Name = entityName, Fields = fields };
        }

        /// <summary>
        /// Create an EntityTypeInfo instance from an Xml encoded Ddi structured data.
        /// </summary>
        /// <param name="entityName">A data source name (a query name, or a table name).</param>
        /// <param name="xmlDataFilePath">Path of a XmlData file.</param>
        /// <returns>An EntityTypeInfo with entityName name and fields list as parsed from XmlData.</returns>
        public static EntityTypeInfo FromXMLData(string entityName, string xmlDataFilePath)
        {
            List<IFieldInfo> fields = GetFieldsFromXMLData(XmlDataReader.GetFields(xmlDataFilePath));
            return new EntityTypeInfo() { Name = entityName, Fields = fields };
        }


        /// <summary>
        /// Builds an entity named entityName with a single integer field ID, from the fixed layout
        /// above.
        /// </summary>
        public static EntityTypeInfo GenerateFake(string entityName)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(_fakeXmlData);
            return FromXMLData(entityName, doc);
        }
        public override string ToString()
        {
            return Name + " (" + Fields.Count.ToString() + " fields, "
                + Associations.Count.ToString() + " associations)";
        }

        /// <summary>
        /// Static, so it applies to every entity name in the process. EncodedName is recomputed on
        /// each read, so set this before names are exposed.
        /// </summary>
        public static void SetBlankReplacementChar(string s) { BlankReplacementChar = s; }
        public static string BlankReplacementChar { get; private set; } = " ";

        /// <summary>
        /// With "_" set, "Sales Report" gives "Sales_Report". The default " " leaves names
        /// unchanged.
        /// </summary>
        public static string EncodeName(string name)
        {
            if (name == null) return null;
            return name.Replace(" ", BlankReplacementChar);
        }

        public static string DecodeName(string name)
        {
            if (name == null)
                return null;
            return name.Replace(BlankReplacementChar, " "); ;
        }

        public string Name { get; set; }
        public DateTime? CreationTimeUTC { get; set; }
        public DateTime? QueryModificationTime { get; set; }

        public IList<IFieldInfo> Fields { get; set; }


        public IDictionary<string, Association> Associations { get; set; }
        /// <summary>
        /// Recomputed from Name on every read. Setting it stores the decoded name.
        /// </summary>
        public string EncodedName { get { return EncodeName(Name); } set { Name = DecodeName(value); } }
        public EntityFlags EntityFlags { get; set; }

        public ICachingBehavior CachingBehavior { get; set; }

        public EntityTypeInfo(string name, IList<IFieldInfo> fields)
            : this()
        {
            this.Name = name;
            this.Fields = fields;
        }

        /// <summary>
        /// Associations starts empty. Fields stays null with this constructor, and ToString and
        /// ToEdmEntityType need it set.
        /// </summary>
        public EntityTypeInfo() => this.Associations = new Dictionary<string, Association>();
    }

    /// <summary>
    /// Entities are equal when their Names are equal, compared ordinally and case-sensitively. Two
    /// nulls are equal; a null and a non-null are not.
    /// </summary>
    internal class EntityTypeNameInfoEqualityComparer : IEqualityComparer<IEntityTypeInfo>
    {
        public bool Equals(IEntityTypeInfo x, IEntityTypeInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(null, x) || ReferenceEquals(null, y)) return false;
            return x.Name == y.Name;
        }

        public int GetHashCode(IEntityTypeInfo obj)
        {
            // Throws when Name is null.
            return obj.Name.GetHashCode();
        }
    }

}
