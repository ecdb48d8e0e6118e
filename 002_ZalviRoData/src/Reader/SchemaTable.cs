using System;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Reader
{
    /// <summary>
    /// An empty schema table, as GetSchemaTable gives it, holding every column that
    /// SchemaTableColumns knows; the readers add one row per column. Boolean columns default to
    /// false, so a reader sets only the flags that are true.
    /// </summary>
    public class SchemaTable : DataTable
    {
        public SchemaTableColumns SchemaTableColumns { get; private set; }

        /// <summary>
        /// ProviderType, NonVersionedProviderType and ProviderSpecificDataType hold Type values.
        /// </summary>
        public SchemaTable() : this(typeof(Type), typeof(Type))
        {
        }

        /// <summary>
        /// providerType is the type of the values held in ProviderType and
        /// NonVersionedProviderType (e.g. SqlDbType), providerSpecificDataType that of
        /// ProviderSpecificDataType.
        /// </summary>
        public SchemaTable(Type providerType, Type providerSpecificDataType) : base("SchemaTable")
        {
            add(SchemaTableColumn.ColumnName, typeof(string));
            add(SchemaTableColumn.ColumnOrdinal, typeof(int));
            add(SchemaTableColumn.ColumnSize, typeof(int));
            add(SchemaTableColumn.NumericPrecision, typeof(short));
            add(SchemaTableColumn.NumericScale, typeof(short));
            add(SchemaTableColumn.DataType, typeof(Type));
            add(SchemaTableOptionalColumn.ProviderSpecificDataType, providerSpecificDataType);
            add(SchemaTableColumn.NonVersionedProviderType, providerType);
            add(SchemaTableColumn.ProviderType, providerType);
            add(SchemaTableColumn.IsLong, typeof(bool));
            add(SchemaTableColumn.AllowDBNull, typeof(bool));
            add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
            add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
            add(SchemaTableColumn.IsUnique, typeof(bool));
            add(SchemaTableColumn.IsKey, typeof(bool));
            add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
            add(SchemaTableOptionalColumn.IsHidden, typeof(bool));
            add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
            add(SchemaTableColumn.BaseSchemaName, typeof(string));
            add(SchemaTableColumn.BaseTableName, typeof(string));
            add(SchemaTableColumn.BaseColumnName, typeof(string));
            add(SchemaTableOptionalColumn.BaseServerName, typeof(string));
            add(SchemaTableColumn.IsAliased, typeof(bool));
            add(SchemaTableColumn.IsExpression, typeof(bool));
            add("IsIdentity", typeof(bool));
            add("DataTypeName", typeof(string));
            add("UdtAssemblyQualifiedName", typeof(string));
            add("XmlSchemaCollectionDatabase", typeof(string));
            add("XmlSchemaCollectionOwningSchema", typeof(string));
            add("XmlSchemaCollectionName", typeof(string));
            add("IsColumnSet", typeof(bool));
            add("DotNetType", typeof(Type));
            SchemaTableColumns = new SchemaTableColumns(this);
        }

        private void add(string name, Type type)
        {
            var column = Columns.Add(name, type);
            if (type == typeof(bool))
                column.DefaultValue = false;
        }
    }
}
