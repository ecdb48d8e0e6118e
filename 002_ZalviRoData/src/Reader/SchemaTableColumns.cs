/*
 * Looks up, once, the DataColumn objects of a schema table's standard columns, so rows can be read
 * through column references instead of repeated name lookups. Most names come from the framework's
 * SchemaTableColumn and SchemaTableOptionalColumn constants, and eight are given as literal
 * strings. Each property is set only by the constructor.
 */
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Reader {
	public class SchemaTableColumns {
		public DataColumn ColumnName { get; private set; }
		public DataColumn ColumnOrdinal { get; private set; }
		public DataColumn ColumnSize { get; private set; }
		public DataColumn NumericPrecision { get; private set; }
		public DataColumn NumericScale {get; private set; }
		public DataColumn DataType {get; private set; }
		public DataColumn ProviderSpecificDataType {get; private set; }
		public DataColumn NonVersionedProviderType {get; private set; }
		public DataColumn ProviderType {get; private set;}
		public DataColumn IsLong {get; private set;}
		public DataColumn AllowDBNull {get; private set;}
		public DataColumn IsReadOnly {get; private set;}
		public DataColumn IsRowVersion {get; private set;}
		public DataColumn IsUnique {get; private set;}
		public DataColumn IsKey {get; private set;}
		public DataColumn IsAutoIncrement {get; private set;}
		public DataColumn IsHidden {get; private set;}
		public DataColumn BaseCatalogName {get; private set;}
		public DataColumn BaseSchemaName {get; private set;}
		public DataColumn BaseTableName {get; private set;}
		public DataColumn BaseColumnName {get; private set;}
		public DataColumn BaseServerName {get; private set;}
		public DataColumn IsAliased { get; private set;}
		public DataColumn IsExpression { get; private set; }
        public DataColumn IsIdentity { get; private set; }
        public DataColumn DataTypeName { get; private set; }
        public DataColumn UdtAssemblyQualifiedName { get; private set; }
        public DataColumn XmlSchemaCollectionDatabase { get; private set; }
        public DataColumn XmlSchemaCollectionOwningSchema { get; private set; }
        public DataColumn XmlSchemaCollectionName { get; private set; }
        public DataColumn IsColumnSet { get; private set; }
		public DataColumn DotNetType { get; private set; }
        

        /// <summary>
        /// The string indexer of DataColumnCollection returns null for a name the schema lacks. So
        /// any property here may be null when the provider does not report that column, and callers
        /// must test it before indexing a row.
        /// </summary>
        public SchemaTableColumns(SchemaTable schemaTable) {

			var columns = schemaTable.Columns;
			// With these references, row[ColumnName] gives a row's column name and row[DataType]
			// its CLR type, with no name lookup per row.
			this.ColumnName = columns[SchemaTableColumn.ColumnName];
			this.ColumnOrdinal = columns[SchemaTableColumn.ColumnOrdinal];
			this.ColumnSize = columns[SchemaTableColumn.ColumnSize];
			this.NumericPrecision = columns[SchemaTableColumn.NumericPrecision];
			this.NumericScale = columns[SchemaTableColumn.NumericScale];
			this.DataType = columns[SchemaTableColumn.DataType];
			// Names taken from SchemaTableOptionalColumn are the likelier to be missing from a
			// provider's schema, and so to leave the property null.
			this.ProviderSpecificDataType = columns[SchemaTableOptionalColumn.ProviderSpecificDataType];
			this.NonVersionedProviderType = columns[SchemaTableColumn.NonVersionedProviderType];
			this.ProviderType = columns[SchemaTableColumn.ProviderType];
			this.IsLong = columns[SchemaTableColumn.IsLong];
			this.AllowDBNull = columns[SchemaTableColumn.AllowDBNull];
			this.IsReadOnly = columns[SchemaTableOptionalColumn.IsReadOnly];
			this.IsRowVersion = columns[SchemaTableOptionalColumn.IsRowVersion];
			this.IsUnique = columns[SchemaTableColumn.IsUnique];
			this.IsKey = columns[SchemaTableColumn.IsKey];
			this.IsAutoIncrement = columns[SchemaTableOptionalColumn.IsAutoIncrement];
			this.IsHidden = columns[SchemaTableOptionalColumn.IsHidden];
			this.BaseCatalogName = columns[SchemaTableOptionalColumn.BaseCatalogName];
			this.BaseSchemaName = columns[SchemaTableColumn.BaseSchemaName];
			this.BaseTableName = columns[SchemaTableColumn.BaseTableName];
			this.BaseColumnName = columns[SchemaTableColumn.BaseColumnName];
			this.BaseServerName = columns[SchemaTableOptionalColumn.BaseServerName];
			this.IsAliased = columns[SchemaTableColumn.IsAliased];
			this.IsExpression = columns[SchemaTableColumn.IsExpression];
            // These names have no framework constant. IsIdentity, DataTypeName,
            // UdtAssemblyQualifiedName, the three XmlSchemaCollection names and IsColumnSet appear
            // in SQL Server client schema tables.
            this.IsIdentity = columns["IsIdentity"];
            this.DataTypeName = columns["DataTypeName"];
            this.UdtAssemblyQualifiedName = columns["UdtAssemblyQualifiedName"];
            this.XmlSchemaCollectionDatabase = columns["XmlSchemaCollectionDatabase"];
            this.XmlSchemaCollectionOwningSchema = columns["XmlSchemaCollectionOwningSchema"];
            this.XmlSchemaCollectionName = columns["XmlSchemaCollectionName"];
            this.IsColumnSet = columns["IsColumnSet"];
			// DotNetType follows the same literal-name lookup and stays null unless the schema
			// table has such a column.
			this.DotNetType = columns["DotNetType"];
		}
	}


}
