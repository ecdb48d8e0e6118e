/*
 * Converts stored ORM records into metadata objects. Columns become field descriptions, stored
 * associations and their relations become metadata associations, and a caching rule row becomes a
 * live caching behavior.
 */
using System;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.OrmCache
{
    public static class Extensions
    {
        #region to...

        public static IFieldInfo ToFieldInfo(this Column column)
        {
            // A column with any positive KeyIndex becomes a KeyFieldInfo. Schemas writes 1 for key
            // fields and 0 for the rest, so the key flag round-trips: KeyIndex 1 gives
            // KeyFieldInfo and 0 gives FieldInfo.
            if (column.KeyIndex > 0)
            {
                var ki = new KeyFieldInfo
                {
                    Name = column.Name,
                    DdiType = (DDIXLib.DDI_DataTypes)column.Type,
                    Length = column.Length,
                    Scale = column.Scale,
                    Nullable = column.Nullable
                };
                return ki;
            }
            var fi = new FieldInfo
            {
                Name = column.Name,
                DdiType = (DDIXLib.DDI_DataTypes)column.Type,
                Length = column.Length,
                Scale = column.Scale,
                Nullable = column.Nullable
            };
            return fi;
        }

        public static Metadata.Association ToAssociation(this OrmCache.Association association)
        {
            // Entity is read as the source and Entity1 as the target, and the stored short
            // Multiplicity is cast to the metadata enum.
            var associationInfo = new Metadata.Association
            {
                SourceEntity = association.Entity.Name,
                TargetEntity = association.Entity1.Name,
                Multiplicity = (Multiplicity)association.Multiplicity,
            };
            // Each stored relation is converted and appended in the order the collection yields
            // them.
            foreach (var relation in association.Relations)
            {
                associationInfo.Relations.Add(relation.ToRelation());
            }
            return associationInfo;
        }

        public static Metadata.Relation ToRelation(this OrmCache.Relation relation)
        {
            // Column supplies the source key name and Column1 the target key name.
            var fi = new Metadata.Relation
            {
                SourceKey = relation.Column.Name,
                TargetKey = relation.Column1.Name
            };
            return fi;
        }

        public static Data.Caching.ICachingBehavior ToCachingBehavior(this CachingRule cachingRule)
        {
            Data.Caching.ICachingBehavior cachingBehavior;
            // An entity with no linked rule gets the default caching behavior; otherwise the
            // behavior is rebuilt from the stored assembly, type name and parameters.
            if (cachingRule != null)
            {
                cachingBehavior = Data.Caching.CachingBehavior.FromAssemblyAndTypeName(
                        cachingRule.Assembly, 
                        cachingRule.TypeName, 
                        cachingRule.Parameters
                        );
            }
            else
            {
                cachingBehavior = Data.Caching.CachingBehavior.DefaultCachingBehavior;
            }
            return cachingBehavior;
        }

        #endregion
    }
}
