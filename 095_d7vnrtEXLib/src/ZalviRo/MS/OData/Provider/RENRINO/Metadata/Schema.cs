/*
 * Turns the project items of one item type into entity metadata under a namespace, stores that
 * metadata, checks the associations and then stores them. It also removes entities by name. Store
 * builds one EntityTypeInfoWithItemType per item and stores each entity that has fields. It clears
 * associations when EnableAssociations is off. Then the duplicate-name check and the parameter
 * checks run over the whole batch, before any association is stored. Store and Remove share
 * BuildNameSpace, so the same start namespace and item type give the same namespace in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Core;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using d7vnrtEXLib;

namespace ZalviRo.MS.OData.Provider.RENRINO.Metadata
{
    /// <summary>
    /// Implements ISchema. Its only state is EnableAssociations, which every Store call reads.
    /// </summary>
    public class Schema : ISchema
    {
        /// <summary>
        /// Passed on to ToEntityTypeInfo. When it is false, Store replaces every entity's
        /// associations with an empty map, so no association is checked or stored.
        /// </summary>
        public bool EnableAssociations { get; set; }

        public Schema()
        {}

        /// <summary>
        /// entitiesFlags and cachingBehaviors are read at each item's index, so both need at least
        /// items.Length elements. Otherwise an IndexOutOfRangeException stops the loop partway,
        /// after the earlier entities have been stored. An empty items array stores nothing and
        /// passes every check.
        /// </summary>
        public void Store(ISchemas schemas,
                          IZalviRoProject project,
                          tagZalviRoProjectItemType itemType, string[] items, EntityFlags[] entitiesFlags,
                          ICachingBehavior[] cachingBehaviors,
                          string oDataStartNameSpace = null)
        {
            // Only null falls back to the project's start namespace; any other value is used as
            // given.
            if (oDataStartNameSpace == null)
            {
                oDataStartNameSpace = project.GetODataStartNameSpace();
            }

            // Example: start namespace Root and item type ZalviRoPrjItemQuery give Root.1.
            string nameSpace = BuildNameSpace(oDataStartNameSpace, itemType);

            List<Extensions.EntityTypeInfoWithItemType> eis = new List<Extensions.EntityTypeInfoWithItemType>();
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i];
                // EnableAssociations is passed along as the last argument.
                Extensions.EntityTypeInfoWithItemType ei = project.ToEntityTypeInfo(itemType, item, true, this.EnableAssociations);
                ei.EntityFlags = entitiesFlags[i];
                ei.CachingBehavior = cachingBehaviors[i];

                eis.Add(ei);

                // An item with no fields is not stored as an entity, but it stays in eis. Its
                // associations are still checked and handed to StoreAssociations below.
                if (ei.Fields.Count > 0)
                {
                    schemas.StoreEntity(nameSpace, item, ei,
                                        ColumnsUpdateMode.UpdateExistingWithReset);
                }
            }

            // This runs after StoreEntity, so only the checks and StoreAssociations below see the
            // emptied maps.
            if (this.EnableAssociations == false)
            {
                foreach (Extensions.EntityTypeInfoWithItemType ei in eis)
                {
                    ei.Associations = new Dictionary<string, Association>();
                }
            }

            // Both checks throw on the first problem. Entities were already stored above, so a
            // failure leaves them stored with none of their associations.
            CheckDuplicateAssociationName(nameSpace, eis);

            CheckAssociationsAreValid(project, itemType, eis, oDataStartNameSpace);

            // Associations are stored only after every check in the batch has passed.
            foreach (Extensions.EntityTypeInfoWithItemType ei in eis)
            {
                try
                {
                    schemas.StoreAssociations(nameSpace, ei);
                }
                catch (MetadataException ex)
                {
                    // Only a duplicate association is tolerated. It skips this entity alone, so
                    // entities after it still get their associations stored. Any other metadata
                    // error propagates.
                    if (ex.Type != MetadataExceptionEnum.DuplicateAssociation)
                        throw;
                }
            }
        }

        /// <summary>
        /// Removes each item by name from the namespace that Store builds for the same start
        /// namespace and item type.
        /// </summary>
        public void Remove(ISchemas schemas,
                           IZalviRoProject project,
                           tagZalviRoProjectItemType itemType, string[] items,
                           string oDataStartNameSpace = null)
        {
            if (oDataStartNameSpace == null)
            {
                oDataStartNameSpace = project.GetODataStartNameSpace();
            }

            string nameSpace = BuildNameSpace(oDataStartNameSpace, itemType);

            foreach (string item in items)
            {
                schemas.RemoveEntity(nameSpace, item);
            }
        }

        /// <summary>
        /// Throws when two entities in the batch declare an association with the same name. The
        /// names are the keys of each entity's Associations map, compared with the default ordinal
        /// string comparer. Example: if A and then B both declare Orders, the check fails at B with
        /// a message naming B and A.
        /// </summary>
        private void CheckDuplicateAssociationName(string nameSpace, IList<Extensions.EntityTypeInfoWithItemType> entities)
        {
            Dictionary<string, EntityTypeInfo> associationNames = new Dictionary<string, EntityTypeInfo>();
            foreach (Extensions.EntityTypeInfoWithItemType ei in entities)
            {
                foreach (var kvp in ei.Associations)
                {
                    string associationName = kvp.Key;
                    EntityTypeInfo ei2;
                    if (associationNames.TryGetValue(associationName, out ei2))
                    {
                        throw new Exception("Duplicate association name: [" + associationName + "] in [" + ei.Name + "] already exists in [" + ei2.Name + "] in namespace [" + nameSpace + "].");
                    }
                    // Keeps the first entity that used the name, so the message can say where the
                    // name was first seen.
                    associationNames[associationName] = ei;
                }
            }
        }

        /// <summary>
        /// Checks each association whose target is in this batch. It must have relations. For each
        /// relation, the source query needs the key or foreign-key parameter. The target query
        /// needs its key parameter. The source also needs at least one P_ZALVIRO_KEY_ parameter.
        /// </summary>
        private void CheckAssociationsAreValid(IZalviRoProject project,
                                               tagZalviRoProjectItemType itemType,
                                               IList<Extensions.EntityTypeInfoWithItemType> entities,
                                               string oDataStartNameSpace)
        {
            // Built from the same inputs as in Store, so it matches that namespace. It is used
            // only in messages.
            string nameSpace = BuildNameSpace(oDataStartNameSpace, itemType);

            foreach (Extensions.EntityTypeInfoWithItemType ei in entities)
            {
                foreach (var kvp in ei.Associations)
                {
                    string associationName = kvp.Key;
                    Association a = kvp.Value;

                    try
                    {
                        // This runs before the target lookup, so even an association whose target
                        // is outside this batch needs at least one relation.
                        if (a.Relations.Count <= 0)
                        {
                            throw new Exception("Association named: [" + associationName + "] in [" + ei.Name + "] in namespace [" + nameSpace + "] has no relation.");
                        }

                        string sourceEntity = a.SourceEntity;
                        string targetEntity = a.TargetEntity;

                        //Is target entity one of the entities/table that is exposed by ODATA?
                        if (entities.ToArray().FindEntityTypeInfo(targetEntity, false) == null)
                        {
                            // Targets outside this batch are skipped. The search covers every
                            // entity in the batch, including those without fields that were not
                            // stored.
                            continue;
                        }

                        foreach (Relation r in a.Relations)
                        {
                            string sourceKey = r.SourceKey;
                            string targetKey = r.TargetKey;

                            string sourceKeyP_ODATA_FKEY_;
							string sourceKeyP_ODATA_KEY_;
							string targetKeyP_ODATA_KEY_;

							// For One or ZeroOrOne, the source may hold either the foreign-key or
							// the key parameter for sourceKey. The target needs the key parameter
							// for targetKey.
							if (a.Multiplicity == Multiplicity.One || a.Multiplicity == Multiplicity.ZeroOrOne)
							{
								sourceKeyP_ODATA_FKEY_ = Keys.BuildP_ODATA_FKEY(sourceKey);
								sourceKeyP_ODATA_KEY_  = Keys.BuildP_ODATA_KEY(sourceKey);
								targetKeyP_ODATA_KEY_  = Keys.BuildP_ODATA_KEY(targetKey);	
							}
							else
							{
								// For any other multiplicity, both source names are the key
								// parameter for sourceKey, so only that one is accepted. The
								// target needs the foreign-key parameter for targetKey.
								sourceKeyP_ODATA_FKEY_ = Keys.BuildP_ODATA_KEY(sourceKey);
								sourceKeyP_ODATA_KEY_  = Keys.BuildP_ODATA_KEY(sourceKey);	
								targetKeyP_ODATA_KEY_  = Keys.BuildP_ODATA_FKEY(targetKey);	
							}

							IZalviRoParameters sourceQueryParameters = null,
                                           targetQueryParameters = null;

                            // Only query items are supported. Any other item type throws here, but
                            // only once an association reaches this loop, and the catch below
                            // wraps the error again.
                            if (itemType == tagZalviRoProjectItemType.ZalviRoPrjItemQuery)
                            {
                                // Both the source and the target entity names must name queries in
                                // the project's Queries collection.
                                IZalviRoPrjItemQueryBase sourceQuery = project.Queries[sourceEntity];
                                IZalviRoPrjItemQueryBase targetQuery = project.Queries[targetEntity];

                                // Reads each query's parameter collection through the Parameters
                                // indexer with argument 0.
                                sourceQueryParameters = sourceQuery[0];
                                targetQueryParameters = targetQuery[0];
                            }
                            else
                            {
                                throw new NotSupportedException("Unsupported item type [" + itemType.ToString() + "].");
                            }

                            // The map is keyed by parameter name, which the ContainsKey tests
                            // below depend on.
                            IDictionary<string, IZalviRoParameter> sourceParameters = sourceQueryParameters.ToMapParam(false);
                            if (!(  sourceParameters.ContainsKey(sourceKeyP_ODATA_FKEY_)
                                  || sourceParameters.ContainsKey(sourceKeyP_ODATA_KEY_)))
                            {
                                throw new Exception("Association named: [" + associationName + "] in [" + ei.Name + "] in namespace [" + nameSpace + "] for source query [" + sourceEntity + "] and target query [" + targetEntity + "]" +
                                                    " implies that the query [" + sourceEntity + "] should contain a parameter named [" + sourceKeyP_ODATA_FKEY_ + "] (possibly [" + sourceKeyP_ODATA_KEY_ + "]" +
                                                    "; (don't forget to add a criteria on the appropriate field with this parameter).");
                            }

                            IDictionary<string, IZalviRoParameter> targetParameters = targetQueryParameters.ToMapParam(false);
                            if (!targetParameters.ContainsKey(targetKeyP_ODATA_KEY_))
                            {
                                throw new Exception("Association named: [" + associationName + "] in [" + ei.Name + "] in namespace [" + nameSpace + "] for source query [" + sourceEntity + "] and target query [" + targetEntity + "]" +
                                                    " implies that the query [" + targetEntity + "] should contain a parameter named [" + targetKeyP_ODATA_KEY_ + "]" +
                                                    "; (don't forget to add a criteria on the appropriate field with this parameter).");
                            }

                            //Check wether the query also contains a param P_ZALVIRO_KEY_xxx or P_ZALVIRO_KEY_xxx_ODATA_KEY_
                            bool hasParamZalviRoKey = false;
                            // Only the prefix is tested, so any parameter starting with
                            // P_ZALVIRO_KEY_ counts.
                            foreach (var kvp2 in sourceParameters)
                            {
                                if (kvp2.Key.StartsWith("P_ZALVIRO_KEY_"))
                                {
                                    hasParamZalviRoKey = true;
                                    break;
                                }
                            }
                            // This result does not depend on the relation, so a source without
                            // such a parameter fails on the first relation.
                            if (!hasParamZalviRoKey)
                            {
                                throw new Exception("Association named: [" + associationName + "] in [" + ei.Name + "] in namespace [" + nameSpace + "] for source query [" + sourceEntity + "] and target query [" + targetEntity + "]" +
                                                    " implies that the query [" + sourceEntity + "] should contain at least one parameter named [P_ZALVIRO_KEY_xxx]" +
                                                    "; (don't forget to add a criteria on the appropriate field with this parameter).");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure above, NotSupportedException included, is thrown again as
                        // a plain Exception with the original as InnerException and the
                        // association's ToString text added. Callers see only this outer type.
                        throw new Exception("An exception occured while checking the [" + associationName + "] association in the [" + nameSpace + "] namespace for the [" + ei.Name + "] entity. (" + a.ToString() + ")",
                                            ex);
                    }
                }
            }
        }

		private string BuildNameSpace(string oDataStartNameSpace, tagZalviRoProjectItemType projectItemType)
		{
			// The numeric enum value is used, not its name. For start namespace Root,
			// ZalviRoPrjItemQuery gives Root.1 and ZalviRoPrjItemReport gives Root.2.
			return oDataStartNameSpace + "." + ((int )projectItemType).ToString();
		}
    }
}
