/*
 * Extension methods that turn database rows into metadata objects and a caching-rule row into a
 * live caching behavior. Associations are copied with their source and target entity names,
 * multiplicity and every relation. Relations are copied as source and target column names.
 */
using ZalviRo.MS.OData.Data.Caching;

namespace ZalviRo.MS.OData.OrmCache
{
    public static class Extensions
    {
        public static Metadata.Association ToAssociation(this Association association)
        {
            Metadata.Association result = new Metadata.Association()
                                              {
                                                  SourceEntity = association.Entity.Name,
                                                  TargetEntity = association.Entity1.Name,
                                                  Multiplicity = (Metadata.Multiplicity) association.Multiplicity
                                              };
            foreach (var relation in association.Relations)
            {
                result.Relations.Add(relation.ToRelation());
            }
            return result;
        }


        public static Metadata.Relation ToRelation(this Relation relation)
        {
            Metadata.Relation result = new Metadata.Relation()
                                           {
                                               SourceKey = relation.Column.Name,
                                               TargetKey = relation.Column1.Name
                                           };
            return result;
        }


        /// <summary>
        /// Works on a null rule, because it is an extension method; DataCache relies on this when
        /// an entity has no caching rule.
        /// </summary>
        public static ICachingBehavior ToCachingBehavior(this CachingRule cachingRule)
        {
            ICachingBehavior result;
            if (cachingRule != null)
            {
                // The behavior is built from the rule's assembly name, type name and parameter
                // string.
                result = CachingBehavior.FromAssemblyAndTypeName(cachingRule.Assembly, cachingRule.TypeName, cachingRule.Parameters);
            }
            else
            {
                result = CachingBehavior.DefaultCachingBehavior;
            }
            return result;
        }
    }
}
