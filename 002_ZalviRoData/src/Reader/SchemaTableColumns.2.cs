/*
 * Holds the DataColumn objects of a schema table's standard columns, looked up once by name so
 * rows can be read with row[column] without a name lookup on each access. Standard names come from
 * SchemaTableColumn and SchemaTableOptionalColumn, and columns with no such constant are named by
 * literal strings. A column the schema table lacks leaves its property null, because the
 * DataColumnCollection string indexer returns null for unknown names, so callers must check before
 * indexing a row with it. Every property is set only by the constructor.
 */
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Reader {
	public class SchemaTableColumns {
		/// <summary>
		/// These are column handles, not values: row[DataType] gives the field type of the column
		/// that row describes, and row[ColumnOrdinal] gives its position.
		/// </summary>
		public DataColumn ColumnName { get; private set; }
		public DataColumn ColumnOrdinal { get; private set; }
		public DataColumn ColumnSize { get; private set; }
		public DataColumn NumericPrecision { get; private set; }
		public DataColumn NumericScale { get; private set; }
		public DataColumn DataType { get; private set; }
		public DataColumn ProviderSpecificDataType { get; private set; }
		public DataColumn NonVersionedProviderType { get; private set; }
		public DataColumn ProviderType { get; private set; }
		public DataColumn IsLong { get; private set; }
		public DataColumn AllowDBNull { get; private set; }
		public DataColumn IsReadOnly { get; private set; }
		public DataColumn IsRowVersion { get; private set; }
		public DataColumn IsUnique { get; private set; }
		public DataColumn IsKey { get; private set; }
		public DataColumn IsAutoIncrement { get; private set; }
		public DataColumn IsHidden { get; private set; }
		public DataColumn BaseCatalogName { get; private set; }
		public DataColumn BaseSchemaName { get; private set; }
		public DataColumn BaseTableName { get; private set; }
		public DataColumn BaseColumnName { get; private set; }
		public DataColumn BaseServerName { get; private set; }
		public DataColumn IsAliased { get; private set; }
		public DataColumn IsExpression { get; private set; }
		public DataColumn IsIdentity { get; private set; }
		public DataColumn DataTypeName { get; private set; }
		public DataColumn UdtAssemblyQualifiedName { get; private set; }
		public DataColumn XmlSchemaCollectionDatabase { get; private set; }
		public DataColumn XmlSchemaCollectionOwningSchema { get; private set; }
		public DataColumn XmlSchemaCollectionName { get; private set; }
		public DataColumn IsColumnSet { get; private set; }
		public DataColumn DotNetType { get; private set; }

		public SchemaTableColumns(SchemaTable schemaTable) {
			// Each lookup below is independent, so an absent column affects only its own property.
			DataColumnCollection columns = schemaTable.Columns;
			ColumnName = columns[SchemaTableColumn.ColumnName];
			ColumnOrdinal = columns[SchemaTableColumn.ColumnOrdinal];
			ColumnSize = columns[SchemaTableColumn.ColumnSize];
			NumericPrecision = columns[SchemaTableColumn.NumericPrecision];
			NumericScale = columns[SchemaTableColumn.NumericScale];
			DataType = columns[SchemaTableColumn.DataType];
			// SchemaTableOptionalColumn names fields a provider need not include, so this lookup
			// and the other optional ones may give null.
			ProviderSpecificDataType = columns[SchemaTableOptionalColumn.ProviderSpecificDataType];
			NonVersionedProviderType = columns[SchemaTableColumn.NonVersionedProviderType];
			ProviderType = columns[SchemaTableColumn.ProviderType];
			IsLong = columns[SchemaTableColumn.IsLong];
			AllowDBNull = columns[SchemaTableColumn.AllowDBNull];
			IsReadOnly = columns[SchemaTableOptionalColumn.IsReadOnly];
			IsRowVersion = columns[SchemaTableOptionalColumn.IsRowVersion];
			IsUnique = columns[SchemaTableColumn.IsUnique];
			IsKey = columns[SchemaTableColumn.IsKey];
			IsAutoIncrement = columns[SchemaTableOptionalColumn.IsAutoIncrement];
			IsHidden = columns[SchemaTableOptionalColumn.IsHidden];
			BaseCatalogName = columns[SchemaTableOptionalColumn.BaseCatalogName];
			BaseSchemaName = columns[SchemaTableColumn.BaseSchemaName];
			BaseTableName = columns[SchemaTableColumn.BaseTableName];
			BaseColumnName = columns[SchemaTableColumn.BaseColumnName];
			BaseServerName = columns[SchemaTableOptionalColumn.BaseServerName];
			IsAliased = columns[SchemaTableColumn.IsAliased];
			IsExpression = columns[SchemaTableColumn.IsExpression];
			// From here on the names are plain strings, and a provider that does not emit a column
			// of that name leaves the property null.
			IsIdentity = columns["IsIdentity"];
			DataTypeName = columns["DataTypeName"];
			UdtAssemblyQualifiedName = columns["UdtAssemblyQualifiedName"];
			XmlSchemaCollectionDatabase = columns["XmlSchemaCollectionDatabase"];
			XmlSchemaCollectionOwningSchema = columns["XmlSchemaCollectionOwningSchema"];
			XmlSchemaCollectionName = columns["XmlSchemaCollectionName"];
			IsColumnSet = columns["IsColumnSet"];
			DotNetType = columns["DotNetType"];
		}
	}
}
