#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using ZalviRo.Data.Reader;

#endregion

namespace ZalviRo.Data.Microsoft.EntityDataReader
{
    /// <summary>
    /// Reads an IEnumerable&lt;T&gt; as rows: one column per readable scalar property of T; with
    /// FlattenRelatedObjects, one more per scalar property of each complex property (named
    /// Customer.FirstName when PrefixRelatedObjectColumns is set); with
    /// RecreateForeignKeysForEntityFrameworkEntities, one per key member of each EntityReference
    /// property, read from its EntityKey.
    /// </summary>
    public class EntityDataReader<T> : DbDataReaderBase
    {
        private class Column
        {
            public string Name;
            public Type Type;
            public Func<T, object> Get;
        }

        private readonly IEnumerator<T> enumerator;
        private readonly EntityDataReaderOptions options;
        private readonly ObjectContext context;
        private readonly List<Column> columns = new List<Column>();

        public EntityDataReader(IEnumerable<T> collection, EntityDataReaderOptions options) : this(collection, options, null)
        {
        }

        public EntityDataReader(IEnumerable<T> collection, EntityDataReaderOptions options, ObjectContext context)
        {
            this.enumerator = collection.GetEnumerator();
            this.options = options;
            this.context = context;

            if (isScalar(typeof(T)))
            {
                add("Value", typeof(T), o => o);
                return;
            }
            foreach (PropertyInfo prop in readableProperties(typeof(T)))
            {
                PropertyInfo p = prop;
                if (isScalar(p.PropertyType))
                {
                    add(p.Name, p.PropertyType, o => p.GetValue(o, null));
                }
                else if (options.RecreateForeignKeysForEntityFrameworkEntities && context != null && typeof(EntityReference).IsAssignableFrom(p.PropertyType))
                {
                    addForeignKeys(p);
                }
                else if (options.FlattenRelatedObjects && !typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType) && !typeof(RelatedEnd).IsAssignableFrom(p.PropertyType))
                {
                    foreach (PropertyInfo sub in readableProperties(p.PropertyType).Where(s => isScalar(s.PropertyType)))
                    {
                        PropertyInfo s = sub;
                        string name = options.PrefixRelatedObjectColumns ? p.Name + "." + s.Name : s.Name;
                        add(name, s.PropertyType, o =>
                        {
                            object related = p.GetValue(o, null);
                            return related == null ? null : s.GetValue(related, null);
                        });
                    }
                }
            }
        }

        private static IEnumerable<PropertyInfo> readableProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }

        private bool isScalar(Type type)
        {
            if (options.IsScalarTypeDelegate != null)
                return options.IsScalarTypeDelegate(type);
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
        }

        /// <summary>
        /// The key members come from the context's metadata of the related entity type.
        /// </summary>
        private void addForeignKeys(PropertyInfo p)
        {
            Type relatedType = p.PropertyType.GetGenericArguments().FirstOrDefault();
            if (relatedType == null)
                return;
            var entityType = context.MetadataWorkspace.GetItem<EntityType>(relatedType.FullName, DataSpace.OSpace);
            string navigation = p.Name.EndsWith("Reference") ? p.Name.Substring(0, p.Name.Length - "Reference".Length) : p.Name;
            foreach (EdmMember key in entityType.KeyMembers)
            {
                string keyName = key.Name;
                Type keyType = relatedType.GetProperty(keyName).PropertyType;
                add(navigation + "." + keyName, keyType, o =>
                {
                    EntityKey entityKey = ((EntityReference)p.GetValue(o, null))?.EntityKey;
                    return entityKey?.EntityKeyValues?.First(v => v.Key == keyName).Value;
                });
            }
        }

        private void add(string name, Type type, Func<T, object> get)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (options.ExposeNullableTypes && underlying == null && type.IsValueType)
                type = typeof(Nullable<>).MakeGenericType(type);
            else if (!options.ExposeNullableTypes && underlying != null)
                type = underlying;
            columns.Add(new Column { Name = name, Type = type, Get = get });
        }

        protected override DataTable doGetSchemaTable()
        {
            var schemaTable = new SchemaTable { Locale = System.Globalization.CultureInfo.InvariantCulture };
            var stc = schemaTable.SchemaTableColumns;
            for (int i = 0; i < columns.Count; i++)
            {
                var row = schemaTable.NewRow();
                row[stc.ColumnName] = columns[i].Name;
                row[stc.ColumnOrdinal] = i;
                row[stc.ColumnSize] = -1;
                row[stc.DataType] = columns[i].Type;
                row[stc.DotNetType] = columns[i].Type;
                row[stc.DataTypeName] = columns[i].Type.ToString();
                row[stc.AllowDBNull] = !columns[i].Type.IsValueType || Nullable.GetUnderlyingType(columns[i].Type) != null;
                row[stc.BaseColumnName] = columns[i].Name;
                schemaTable.Rows.Add(row);
            }
            schemaTable.AcceptChanges();
            return schemaTable;
        }

        protected override object doGetData(int i)
        {
            return columns[i].Get(enumerator.Current);
        }

        public override bool Read()
        {
            return enumerator.MoveNext();
        }
    }
}
