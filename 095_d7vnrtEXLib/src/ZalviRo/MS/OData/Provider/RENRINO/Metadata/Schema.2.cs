/*
 * Registers and unregisters OData entity metadata for a batch of project items, grouped under a
 * namespace built from a start namespace and the numeric item type. Store turns each item into an
 * entity description and stores those that have at least one field. It clears every association
 * when associations are disabled, then runs two checks across the whole batch before storing each
 * entity's associations. Because the checks run only after every entity in the batch is built, an
 * association can be validated against any other item passed in the same call. Remove only deletes
 * the named entities from the given schemas under the same namespace.
 */
namespace ZalviRo.MS.OData.Provider.RENRINO.Metadata
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ZalviRo.MS.OData.Metadata;
    using ZalviRo.MS.OData.Data.Caching;

    using d7vnrtEXLib;

    /// <summary>
    /// EnableAssociations is read twice by Store: once when each item is converted to an entity,
    /// and again to decide whether the built associations are kept.
    /// </summary>
    public class Schema : ISchema
    {
        // =================================================================
        #region Properties

        public bool EnableAssociations { get; set; }

        #endregion Properties

        // =================================================================
        #region Constructors

        public Schema()
        {
           
        }

        #endregion Constructors

        // =================================================================
        #region IProvider Members

        public void Store(
            ZalviRo.MS.OData.Metadata.ISchemas schemas,
            d7vnrtEXLib.IZalviRoProject project,
            d7vnrtEXLib.tagZalviRoProjectItemType itemType,
            string[] items,
            EntityFlags[] entitiesFlags,
            ICachingBehavior[] cachingBehaviors,
            string oDataStartNameSpace = null)
        {
            // When no start namespace is passed, the project supplies it; Remove uses the same
            // default, so both resolve to the same namespace.
            oDataStartNameSpace = oDataStartNameSpace ?? project.GetODataStartNameSpace();

            string nameSpace = this.BuildNameSpace(oDataStartNameSpace, itemType);

            List<Extensions.EntityTypeInfoWithItemType> entities = new List<Extensions.EntityTypeInfoWithItemType>();

            // i indexes entitiesFlags and cachingBehaviors in step with items, so both arrays need
            // at least as many elements as items, otherwise the indexing throws.
            int i = 0;
            foreach (string item in items)
            {
                Extensions.EntityTypeInfoWithItemType entity = project.ToEntityTypeInfo(itemType, item, true, this.EnableAssociations);
                entity.EntityFlags = entitiesFlags[i];
                entity.CachingBehavior = cachingBehaviors[i];
                entities.Add(entity);

                // An entity with no fields is not stored, but it stays in the list, so it still
                // takes part in the association checks and in StoreAssociations below.
                if (entity.Fields.Count > 0)
                {
                    schemas.StoreEntity(nameSpace, item, entity, ColumnsUpdateMode.Force);
                }
                i++;
            }

            // Si l'entité ne doit pas faire l'objet d'associations, on neutralise les associations
            if (!this.EnableAssociations)
            {
                // Replacing each dictionary with an empty one makes the duplicate-name check, the
                // validity check and StoreAssociations all see no associations.
                foreach (EntityTypeInfo entity in entities)
                {
                    entity.Associations = new Dictionary<string, Association>();
                }
            }

            // Name uniqueness is checked over the whole batch before any association is stored; a
            // duplicate throws after the entities above have already been stored.
            this.CheckDuplicateAssociationName(nameSpace, entities);

            this.CheckAssociationsAreValid(project, itemType, entities, oDataStartNameSpace);

            foreach (Extensions.EntityTypeInfoWithItemType entity in entities)
            {
                try
                {
                    schemas.StoreAssociations(nameSpace, entity);
                }
                catch (ZalviRo.MS.OData.Metadata.MetadataException e)
                {
                    // Only duplicate association fields are tolerated; they skip this entity
                    // alone, and every other metadata error propagates.
                    if (e.Type != MetadataExceptionEnum.DuplicateAssociationField)
                    {
                        throw;
                    }
                }
            }
        }

        public void Remove(
            ISchemas schemas,
            IZalviRoProject project,
            tagZalviRoProjectItemType itemType,
            string[] items,
            string oDataStartNameSpace = null)
        {
            // Same default as in Store, so an item is removed from the namespace it was stored
            // under when the same item type is passed.
            oDataStartNameSpace = oDataStartNameSpace ?? project.GetODataStartNameSpace();

            string nameSpace = this.BuildNameSpace(oDataStartNameSpace, itemType);

            List<Extensions.EntityTypeInfoWithItemType> entities = new List<Extensions.EntityTypeInfoWithItemType>();

            foreach (string item in items)
            {
                schemas.RemoveEntity(nameSpace, item);
            }
        }

        /// <summary>
        /// Permet de contrôler que les noms des associations sont unique sur l'ensemble des entités de la même namespace.
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="entities"></param>
        private void CheckDuplicateAssociationName(string nameSpace, IList<Extensions.EntityTypeInfoWithItemType> entities)
        {
            // Maps each association name to the first entity that declared it; the dictionary uses
            // the default comparer, so names differing only in case count as different.
            Dictionary<string, EntityTypeInfo> map = new Dictionary<string, EntityTypeInfo>();

            foreach (Extensions.EntityTypeInfoWithItemType entity in entities)
            {
                foreach (KeyValuePair<string, Association> kv in entity.Associations)
                {
                    string associationName = kv.Key;
                    EntityTypeInfo existingEntity;

                    // Example: if entity A and then entity B both declare "Orders", the second
                    // sighting throws, naming B as the new owner and A as the existing one.
                    if (map.TryGetValue(associationName, out existingEntity))
                    {
                        throw new Exception(
                            $"Duplicate association name: [{associationName}] in [{entity.Name}] already exists in [{existingEntity.Name}] in namespace [{nameSpace}].");
                    }

                    map[associationName] = entity;
                }
            }
        }

        /// <summary>
        /// Permet de contrôler que les clés des associations sont valides.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="itemType"></param>
        /// <param name="entities"></param>
        /// <param name="oDataStartNameSpace"></param>
        private void CheckAssociationsAreValid(IZalviRoProject project, tagZalviRoProjectItemType itemType, IList<Extensions.EntityTypeInfoWithItemType> entities, string oDataStartNameSpace)
        {
            // The namespace is rebuilt here only to appear in error messages.
            string nameSpace = this.BuildNameSpace(oDataStartNameSpace, itemType);

            foreach (Extensions.EntityTypeInfoWithItemType entity in entities)
            {
                foreach (KeyValuePair<string, Association> kv in entity.Associations)
                {
                    string associationName = kv.Key;
                    Association association = kv.Value;

                    try
                    {
                        // An association with no relation is rejected; like every throw in this
                        // block, it is caught below and wrapped.
                        if (association.Relations.Count <= 0)
                        {
                            throw new System.Exception($"Association named: [{associationName}] in [{entity.Name}] in namespace [{nameSpace}] has no relation.");
                        }

                        string sourceEntity = association.SourceEntity;
                        string targetEntity = association.TargetEntity;

                        // When the target entity is not found among this batch's entities, the
                        // association is skipped without checking any keys.
                        if (entities.ToArray().FindEntityTypeInfo(targetEntity, false) == null)
                        {
                            continue;
                        }

                        foreach (Relation relation in association.Relations)
                        {
                            string sourceKey = relation.SourceKey;
                            string targetKey = relation.TargetKey;

                            string sourceKeyExpected;
                            string sourceOptionalKeyExpected;
                            string targetKeyExpected;

                            // For One or ZeroToOne, the source side carries the foreign key: it
                            // must have P_ZALVIRO_FKEY_<source key> or, failing that,
                            // P_ZALVIRO_KEY_<source key>, and the target must have
                            // P_ZALVIRO_KEY_<target key>. Key names pass through
                            // FieldInfo.EncodeName first.
                            if (association.Multiplicity == Multiplicity.One || association.Multiplicity == Multiplicity.ZeroToOne)
                            {
                                sourceKeyExpected = Keys.BuildP_ODATA_FKEY(sourceKey);
                                sourceOptionalKeyExpected = Keys.BuildP_ODATA_KEY(sourceKey);
                                targetKeyExpected = Keys.BuildP_ODATA_KEY(targetKey);
                            }
                            else
                            {
                                // For any other multiplicity, the roles swap: the source needs
                                // P_ZALVIRO_KEY_<source key> and the target needs
                                // P_ZALVIRO_FKEY_<target key>. Both expected source names are
                                // equal here, so the fallback test below checks the same name
                                // twice.
                                sourceKeyExpected = Keys.BuildP_ODATA_KEY(sourceKey);
                                sourceOptionalKeyExpected = Keys.BuildP_ODATA_KEY(sourceKey);
                                targetKeyExpected = Keys.BuildP_ODATA_FKEY(targetKey);
                            }

                            IZalviRoParameters sourceParameters;
                            IZalviRoParameters targetParameters;

                            // Only query items are supported; any other item type throws
                            // NotSupportedException, which the catch below wraps.
                            switch (itemType)
                            {
                                case tagZalviRoProjectItemType.ZalviRoPrjItemQuery:
                                    // The association's entity names are used as query names, and
                                    // only the first parameter set (index 0) of each query is
                                    // checked.
                                    IZalviRoPrjItemQueryBase sourceQuery = project.Queries[sourceEntity];
                                    IZalviRoPrjItemQueryBase targetQuery = project.Queries[targetEntity];

                                    sourceParameters = sourceQuery[0];
                                    targetParameters = targetQuery[0];
                                    break;

                                default:
                                    throw new System.NotSupportedException($"Unsupported item type [{itemType.ToString()}].");
                            }

                            IDictionary<string, IZalviRoParameter> sourceMapParam = sourceParameters.ToMapParam(false);

                            if (!sourceMapParam.ContainsKey(sourceKeyExpected) && !sourceMapParam.ContainsKey(sourceOptionalKeyExpected))
                            {
                                throw new Exception(
                                    $"Association named: [{associationName}] in [{entity.Name}] in namespace [{nameSpace}] for source query [{sourceEntity}] and target query [{targetEntity}] implies that the query [{sourceEntity}] should contain a parameter named" + 
                                    $" [{sourceKeyExpected}] (possibly [{sourceOptionalKeyExpected}]; (don't forget to add a criteria on the appropriate field with this parameter).");
                            }

                            IDictionary<string, IZalviRoParameter> targetMapParam = targetParameters.ToMapParam(false);
                            if (!targetMapParam.ContainsKey(targetKeyExpected))
                            {
                                throw new Exception(
                                    $"Association named: [{associationName}] in [{entity.Name}] in namespace [{nameSpace}] for source query [{sourceEntity}] and target query [{targetEntity}] implies that the query" + 
                                    $" [{targetEntity}] should contain a parameter named" + 
                                    $" [{targetKeyExpected}]; (don't forget to add a criteria on the appropriate field with this parameter).");
                            }

                            // Besides the specific key, the source query must also have at least
                            // one parameter starting with P_ZALVIRO_KEY_. A P_ZALVIRO_FKEY_ name
                            // does not match, since "F" follows P_ZALVIRO_, so in the One branch
                            // an FKEY parameter alone does not satisfy this.
                            bool check = false;
                            foreach (KeyValuePair<string, IZalviRoParameter> it in sourceMapParam)
                            {
                                if (it.Key.StartsWith(Keys.P_ODATA_KEY_))
                                {
                                    check = true;
                                    break;
                                }
                            }

                            if (!check)
                            {
                                throw new Exception(
                                    $"Association named: [{associationName}] in [{entity.Name}] in namespace [{nameSpace}] for source query [{sourceEntity}] and target query [{targetEntity}] implies that the query" +
                                    $" [{sourceEntity}] should contain at least one parameter named [P_ZALVIRO_KEY_xxx]; (don't forget to add a criteria on the appropriate field with this parameter).");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Every failure in the block, including the checks' own exceptions, is
                        // rethrown with the association name, namespace and entity added, and the
                        // original is kept as the inner exception.
                        string s = $"An exception occured while checking the [{associationName}] association in the [{nameSpace}] namespace for the [{entity.Name}] entity. ({association.ToString()})";
                        throw new Exception(s, e);
                    }
                }
            }
        }

        /// <summary>
        /// Joins with a dot and the item type's integer value rather than its name, e.g. start
        /// namespace "Api" and a type whose value is 3 give "Api.3". A null start namespace gives
        /// ".3", since string concatenation treats null as empty.
        /// </summary>
        private string BuildNameSpace(string oDataStartNameSpace, tagZalviRoProjectItemType projectItemType)
        {
            return oDataStartNameSpace + "." + ((int)projectItemType).ToString();
        }

        #endregion IProvider Members
    }
}
