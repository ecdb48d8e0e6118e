/*
 * Extension helpers over entity type and field metadata: they look up an entity type by exact
 * name, flatten every entity's associations into one list, clone fields into concrete FieldInfo
 * instances, and map field names to their positions.
 */
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.MS.OData.Metadata
{
    public static class Extensions
    {
        public static IEntityTypeInfo FindEntityTypeInfo(this IEntityTypeInfo[] entitiesTypeInfo, string entityName, bool throwIfNotFound = true)
        {
            // Name comparison is exact and case sensitive; the first match wins, and with no match
            // edt is null.
            var edt = entitiesTypeInfo.Where(data => data.Name == entityName).FirstOrDefault();
            if (entitiesTypeInfo == null)
                if (throwIfNotFound)
                    throw new Exception("EntityTypeInfo for [" + entityName + "] not found.");
            return edt;

        }

        public static IEntityTypeInfo FindEntityTypeInfo(this IList<IEntityTypeInfo> entitiesTypeInfo, string entityName, bool throwIfNotFound = true)
        {
            var edt = entitiesTypeInfo.Where(data => data.Name == entityName).FirstOrDefault();
            if (entitiesTypeInfo == null)
                if (throwIfNotFound)
                    throw new Exception("EntityTypeInfo for [" + entityName + "] not found.");
            return edt;

        }

        public static IList<Association> ToAssociationsList(this IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            List<Association> l = new List<Association>();
            foreach (var e in entitiesTypeInfo)
            {
                // Associations are taken in entity order, then in each dictionary's enumeration
                // order; nothing removes an association that two entities share.
                l.AddRange(e.Associations.Values);
            }
            return l;

        }


        public static FieldInfo[] ToFieldsInfo(this IFieldInfo[] fields)
        {
            // Each element's Clone result is cast to FieldInfo, so a clone of any other type
            // throws InvalidCastException; KeyFieldInfo clones pass because KeyFieldInfo derives
            // from FieldInfo.
            return fields.Select(data => (FieldInfo)data.Clone()).ToArray<FieldInfo>();
        }

        /// <summary>
        /// Get a Dictionary of name index pairs.
        /// </summary>
        /// <param name="entity">An entity.</param>
        /// <returns>A dictionary with key equal to a field name, and value equal to the position of the field.</returns>
        public static IDictionary<string, int> GetFieldsIndex(this IEntityTypeInfo entity)
        {
            // Lookups ignore case, so two fields whose names differ only by case make Add throw
            // ArgumentException, as exact duplicates do.
            var fieldsIndex = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            int index = 0;
            foreach (var fieldDescription in entity.Fields)
            {
                // Positions follow list order, e.g. fields ID, Name, Price map to 0, 1, 2.
                fieldsIndex.Add(fieldDescription.Name, index++);
            }
            return fieldsIndex;
        }
    }
}
