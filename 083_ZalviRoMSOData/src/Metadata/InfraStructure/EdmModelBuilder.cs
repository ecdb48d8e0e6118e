/*
 * Builds an EDM model in two passes. First, each entity description becomes an EdmEntityType,
 * which is added to the model and given an entity set in one container named DefaultContainer.
 * Second, navigation properties are added from every entity's associations. The three dictionaries
 * come from the caller and are filled in place, so the caller reads the same mappings afterwards.
 * GetEdmEntityType guards against an entity being requested again while its own lookup is still
 * running; ToEdmEntityType receives this builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm.Csdl;

namespace ZalviRo.MS.OData.Metadata.InfraStructure
{
    internal class EdmModelBuilder : IModelInternal
    {
        public string NameSpace { get; private set; }
        public EdmModel EdmModel { get; private set; }
        public EdmEntityContainer Container { get; private set; }


        Dictionary<IEntityTypeInfo, EdmEntityType> _mapEntityTypeToEdmEntityType;
        Dictionary<EdmEntityType, IEntityTypeInfo> _mapEdmEntityTypeToEntityType;
        Dictionary<EdmEntityType, EdmEntitySet> _mapEdmEntityTypeToEdmEntitySet;
        IList<IEntityTypeInfo> _entitiesTypeInfo;
        /// <summary>
        /// Names of entities whose lookup is in progress; GetEdmEntityType pushes on entry and pops
        /// in finally, so the stack is empty between top-level calls.
        /// </summary>
        Stack<string> _requestedEntities = new Stack<string>();


        public EdmModelBuilder(IList<IEntityTypeInfo> entitiesTypeInfo, string nameSpace, Dictionary<IEntityTypeInfo, EdmEntityType> mapEntityTypeToEdmEntityType,
            Dictionary<EdmEntityType, IEntityTypeInfo> mapEdmEntityTypeToEntityType, Dictionary<EdmEntityType, EdmEntitySet> mapEdmEntityTypeToEdmEntitySet)
        {
            _entitiesTypeInfo = entitiesTypeInfo;
            _mapEntityTypeToEdmEntityType = mapEntityTypeToEdmEntityType;
            _mapEdmEntityTypeToEntityType = mapEdmEntityTypeToEntityType;
            _mapEdmEntityTypeToEdmEntitySet = mapEdmEntityTypeToEdmEntitySet;

            NameSpace = nameSpace;

            EdmModel = CreateEdmModel();

            AddDefaultContainer(nameSpace);

            foreach (var entity in entitiesTypeInfo)
            {
                if (!_mapEntityTypeToEdmEntityType.ContainsKey(entity))
                {
                    EdmEntityType edmEntity = entity.ToEdmEntityType(nameSpace, this);
                    AddEntityInModel(entity, edmEntity);
                    AddEntityInContainer(edmEntity);
                }
            }


            try
            {
                // Navigations run only after every entity has its type and set, because
                // AddNavigation looks up both ends with autoCreate false and throwIfNotFound true.
                foreach (var entity in entitiesTypeInfo)
                {
                    foreach (var assoc in entity.Associations)
                    {
                        var a = assoc.Value;
                        // Each association value supplies source and target entity names and a
                        // multiplicity, cast to EdmMultiplicity; the dictionary key becomes the
                        // navigation property name.
                        AddNavigation(a.SourceEntity, a.TargetEntity, (EdmMultiplicity)a.Multiplicity, assoc.Key);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        static EdmModel CreateEdmModel()
        {
            EdmModel model = new EdmModel();

            // Version stamps carried by the model: EDMX 1.0, data service version 1.0 and max data
            // service version 3.0.
            SerializationExtensionMethods.SetEdmxVersion(model, new Version(1, 0));
            SerializationExtensionMethods.SetDataServiceVersion(model, new Version(1, 0));
            SerializationExtensionMethods.SetMaxDataServiceVersion(model, new Version(3, 0));

            return model;
        }

        void AddDefaultContainer(string nameSpace)
        {
            Container = new EdmEntityContainer(nameSpace, "DefaultContainer");
            EdmModel.AddElement(Container);
        }

        /// <summary>
        /// Adds the type to the model and records it in both direction maps only the first time a
        /// description is seen; later calls return that first type and ignore the edmEntity
        /// argument.
        /// </summary>
        public EdmEntityType AddEntityInModel(IEntityTypeInfo entity, EdmEntityType edmEntity)
        {
            EdmEntityType edmEntity2;
            if (!_mapEntityTypeToEdmEntityType.TryGetValue(entity, out edmEntity2))
            {
                EdmModel.AddElement(edmEntity);
                edmEntity2 = edmEntity;
                _mapEntityTypeToEdmEntityType[entity] = edmEntity2;
                _mapEdmEntityTypeToEntityType[edmEntity2] = entity;
            }
            return edmEntity2;
        }


        /// <summary>
        /// Gives each type one entity set, named after the type; repeated calls return the set made
        /// the first time.
        /// </summary>
        public EdmEntitySet AddEntityInContainer(EdmEntityType edmEntity)
        {
            EdmEntitySet edmEntitySet;
            if (!_mapEdmEntityTypeToEdmEntitySet.TryGetValue(edmEntity, out edmEntitySet))
            {
                edmEntitySet = Container.AddEntitySet(edmEntity.Name, edmEntity);
                _mapEdmEntityTypeToEdmEntitySet[edmEntity] = edmEntitySet;
            }
            return edmEntitySet;
        }

        void AddNavigation(string entityName = "Sales", string targetEntityName = "Salesman",
            EdmMultiplicity targetMultiplicity = EdmMultiplicity.ZeroOrOne, string navigationName = null)
        {
            var sourceEntity = _entitiesTypeInfo.FindEntityTypeInfo(entityName, true);
            var targetEntity = _entitiesTypeInfo.FindEntityTypeInfo(targetEntityName, true);

            // If either lookup returns null, no navigation is added for this association.
            if (sourceEntity == null || targetEntity == null)
            {
                return;
            }

            if (navigationName == null)
            {
                // The default name joins source and target, e.g. Order and Customer give
                // Order_Customer.
                navigationName = entityName + "_" + targetEntityName;
            }

            try
            {
                EdmEntityType targetEdmEntity = GetEdmEntityType(targetEntityName, false, true);
                EdmNavigationPropertyInfo edmNavigationPropertyInfo = new EdmNavigationPropertyInfo
                {
                    Name = navigationName,
                    Target = targetEdmEntity,
                    TargetMultiplicity = targetMultiplicity,
                    ContainsTarget = true
                };

                EdmEntityType edmEntity = GetEdmEntityType(entityName, false, true);


                // The navigation is one-way: only the source type gets a property, and it is
                // marked as containing its target.
                EdmNavigationProperty edmNavigationProperty = edmEntity.AddUnidirectionalNavigation(edmNavigationPropertyInfo);


                EdmEntitySet edmEntitySet = GetEdmEntitySet(edmEntity);
                EdmEntitySet targetEdmEntitySet = GetEdmEntitySet(targetEdmEntity);
                // Binds the property in the source type's entity set to the target's entity set;
                // both must already be in the set map.
                edmEntitySet.AddNavigationTarget(edmNavigationProperty, targetEdmEntitySet);
            }
            catch (System.Exception)
            {
            }
        }

        public EdmEntityType GetEdmEntityType(string entityName, bool autoCreate = false, bool throwIfNotFound = true)
        {
            // A name already on the stack means the lookup re-entered itself for the same entity.
            // The check sits outside try, so nothing is popped that was not pushed.
            if (_requestedEntities.Contains(entityName))
            {
                throw new System.Exception("Circular reference found. (entity [" + entityName + "] was already requested.");
            }

            try
            {
                _requestedEntities.Push(entityName);

                // Matches Name exactly and case-sensitively; if names repeat, the first match
                // wins.
                IEntityTypeInfo entityTypeInfo = _entitiesTypeInfo.Where(data => data.Name == entityName).FirstOrDefault();
                if (entityTypeInfo == null)
                {
                    throw new System.Exception("Unable to find EntityTypeInfo for entity [" + entityName + "]");
                }

                EdmEntityType edmEntityType;
                if (!_mapEntityTypeToEdmEntityType.TryGetValue(entityTypeInfo, out edmEntityType))
                {
                    // The type is created unless autoCreate is false and throwIfNotFound is true;
                    // with both false it is still created.
                    if (!autoCreate && throwIfNotFound)
                    {
                        throw new System.Exception("Entity [" + entityName + "] is known but the matching EdmEntityType has not been created yet (and is not in the EdmModel).");
                    }

                    edmEntityType = entityTypeInfo.ToEdmEntityType(NameSpace, this);
                    AddEntityInModel(entityTypeInfo, edmEntityType);
                    AddEntityInContainer(edmEntityType);
                }

                return edmEntityType;
            }
            finally
            {
                _requestedEntities.Pop();
            }
        }

        public EdmEntitySet GetEdmEntitySet(EdmEntityType edmEntity)
        {
            // Throws KeyNotFoundException when the type never got an entity set from
            // AddEntityInContainer.
            return _mapEdmEntityTypeToEdmEntitySet[edmEntity];
        }
    }
}
