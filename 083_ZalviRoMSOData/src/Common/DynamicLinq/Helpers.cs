/*
 * Builds lookup tables that map an entity's namespace and name to its generated .NET type and to a
 * map from each original field name to the C# field name used in that type. Keys use
 * EntityNameSpaceAndName's comparer, so two key instances with equal text match.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Edm.Library;
using ZalviRo.Linq.Dynamic;

namespace ZalviRo.MS.OData.Common.DynamicLinq
{
    public class Helpers
    {
        public static IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName()
        {
            return new Dictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName>(new EntityNameSpaceAndName.EntityNameSpaceAndNameEqualityComparer());
        }

        /// <summary>
        /// Returns a dictionary with one entry, keyed by the EDM entity's namespace and name; if
        /// two field definitions share a FieldName, the later C# name overwrites the earlier one.
        /// </summary>
        public static IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName(ITypeInformation typeInformation, EdmEntityType edmEntityType)
        {
            TypeAndMapFieldNameToCSFieldName value = new TypeAndMapFieldNameToCSFieldName { Type = typeInformation.Type };

            foreach (var entry in typeInformation.MapFieldDefinitionToCSharpFieldName)
            {
                value.MapFieldNameToCSharpFieldName[entry.Key.FieldName] = entry.Value;
            }

            var dict = CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName();
            dict[new EntityNameSpaceAndName { NameSpace = edmEntityType.Namespace, Name = edmEntityType.Name }] = value;

            return dict;
        }
    }

    public class TypeAndMapFieldNameToCSFieldName
    {
        public System.Type Type { get; set; }

        public System.Collections.Generic.IDictionary<string, string> MapFieldNameToCSharpFieldName { get; set; }

        public TypeAndMapFieldNameToCSFieldName()
        {
            // Starts with an empty map so callers can add entries without creating one first.
            this.MapFieldNameToCSharpFieldName = new System.Collections.Generic.Dictionary<string, string>();
        }
    }
}
