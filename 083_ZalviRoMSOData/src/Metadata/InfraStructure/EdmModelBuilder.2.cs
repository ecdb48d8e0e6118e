/*
 * Builds an EDM model for a set of entity descriptors: one namespace, one container named
 * DefaultContainer, an entity type and entity set per descriptor, and navigation properties for
 * their associations. The three dictionaries come from the caller and are filled in place, so
 * descriptors already mapped are skipped and the caller keeps the CLR-to-EDM mappings afterwards.
 * Entity types are created first and navigations second, because AddNavigation asks for existing
 * types with autoCreate off. GetEdmEntityType tracks the names it is resolving on a stack to stop
 * recursive requests.
 */
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Csdl;
using Microsoft.Data.Edm.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.MS.OData.Metadata.InfraStructure
{
	class EdmModelBuilder : IModelInternal
	{
		public string NameSpace { get; private set; }

		public EdmModel EdmModel { get; private set; }

		public EdmEntityContainer Container { get; private set; }

		Dictionary<IEntityTypeInfo, EdmEntityType> _mapEntityTypeToEdmEntityType; // for CLR to EdmModel
		Dictionary<EdmEntityType, IEntityTypeInfo> _mapEdmEntityTypeToEntityType; // for EdmModel to CLR
		Dictionary<EdmEntityType, EdmEntitySet> _mapEdmEntityTypeToEdmEntitySet; // bidirectional
		IList<IEntityTypeInfo> _entitiesTypeInfo;
		/// <summary>
		/// Names currently being resolved by GetEdmEntityType; a name is pushed on entry and popped
		/// in finally, so the stack is empty between calls.
		/// </summary>
		Stack<string> _requestedEntities;

		public EdmModelBuilder(IList<IEntityTypeInfo> entitiesTypeInfo, string nameSpace, Dictionary<IEntityTypeInfo, EdmEntityType> mapEntityTypeToEdmEntityType, Dictionary<EdmEntityType, IEntityTypeInfo> mapEdmEntityTypeToEntityType, Dictionary<EdmEntityType, EdmEntitySet> mapEdmEntityTypeToEdmEntitySet)
		{
			_requestedEntities = new Stack<string>();
			_entitiesTypeInfo = entitiesTypeInfo;
			_mapEntityTypeToEdmEntityType = mapEntityTypeToEdmEntityType;
			_mapEdmEntityTypeToEntityType = mapEdmEntityTypeToEntityType;
			_mapEdmEntityTypeToEdmEntitySet = mapEdmEntityTypeToEdmEntitySet;
			NameSpace = nameSpace;
			EdmModel = CreateEdmModel();
			AddDefaultContainer(nameSpace);

			// Create entities and associations
			EdmEntityType edmEntity;
			foreach (var entity in entitiesTypeInfo)
			{
				// Descriptors already in the caller's map keep their existing EDM type and set and
				// are not added again.
				if (!_mapEntityTypeToEdmEntityType.ContainsKey(entity))
				{
					edmEntity = entity.ToEdmEntityType(nameSpace, this);
					AddEntityInModel(entity, edmEntity);
					AddEntityInContainer(edmEntity);
				}
			}
			// Any exception while wiring navigations is discarded here, so construction still
			// completes with all entity types and sets in place.
			try
			{
				foreach (var entity in entitiesTypeInfo)
				{
					foreach (var kvp in entity.Associations)
					{
						var association = kvp.Value;
						AddNavigation(association.SourceEntity, association.TargetEntity, association.Multiplicity, kvp.Key);
					}
				}
			}
			catch (Exception) { }
		}
		static EdmModel CreateEdmModel()
		{
			var edmModel = new EdmModel();
			// Version annotations on the model: EDMX and DataServiceVersion 1.0, maximum
			// DataServiceVersion 3.0.
			edmModel.SetEdmxVersion(new Version(1, 0));
			edmModel.SetDataServiceVersion(new Version(1, 0));
			edmModel.SetMaxDataServiceVersion(new Version(3, 0));
			return edmModel;
		}

		void AddDefaultContainer(string nameSpace)
		{
			Container = new EdmEntityContainer(nameSpace, "DefaultContainer");
			EdmModel.AddElement(Container);
		}

		public EdmEntityType AddEntityInModel(IEntityTypeInfo entity, EdmEntityType edmEntity)
		{
			EdmEntityType result;
			// For a known descriptor the existing type is returned and the passed one ignored;
			// otherwise it is added and both directions of the mapping are recorded.
			if (!_mapEntityTypeToEdmEntityType.TryGetValue(entity, out result))
			{
				EdmModel.AddElement(edmEntity);
				result = edmEntity;
				_mapEntityTypeToEdmEntityType[entity] = result;
				_mapEdmEntityTypeToEntityType[result] = entity;
			}
			return result;
		}

		public EdmEntitySet AddEntityInContainer(EdmEntityType edmEntity)
		{
			EdmEntitySet result;
			if (!_mapEdmEntityTypeToEdmEntitySet.TryGetValue(edmEntity, out result))
			{
				// The entity set takes the type's name, and the map ensures each type gets exactly
				// one set.
				result = Container.AddEntitySet(edmEntity.Name, edmEntity);
				_mapEdmEntityTypeToEdmEntitySet[edmEntity] = result;
			}
			return result;
		}

		// e.g. entityName = "Sales", targetEntityName = "Salesman"
		void AddNavigation(string entityName = "Sales", string targetEntityName = "Salesman", EdmMultiplicity targetMultiplicity = EdmMultiplicity.ZeroOrOne, string navigationName = null)
		{
			var sourceEntityInfo = _entitiesTypeInfo.FindEntityTypeInfo(entityName, throwIfNotFound: true);
			var targetEntityInfo = _entitiesTypeInfo.FindEntityTypeInfo(targetEntityName, throwIfNotFound: true);

			if (sourceEntityInfo == null || targetEntityInfo == null) return;
			// The default name joins both names, e.g. "Sales" and "Salesman" give
			// "Sales_Salesman".
			if (navigationName == null) navigationName = entityName + "_" + targetEntityName;
			try
			{
				var targetEntity = GetEdmEntityType(targetEntityName, autoCreate: false, throwIfNotFound: true);
				// ContainsTarget marks the navigation as containment; only the source type gets a
				// property, and the source set is then pointed at the target set.
				var edmNavPropertyInfo = new EdmNavigationPropertyInfo
				{
					Name = navigationName,
					Target = targetEntity,
					TargetMultiplicity = targetMultiplicity,
					ContainsTarget = true
				};
				var sourceEntity = GetEdmEntityType(entityName, autoCreate: false, throwIfNotFound: true);
				EdmNavigationProperty edmNavProperty = sourceEntity.AddUnidirectionalNavigation(edmNavPropertyInfo);
				EdmEntitySet sourceEntitySet = GetEdmEntitySet(sourceEntity);
				EdmEntitySet targetEntitySet = GetEdmEntitySet(targetEntity);
				sourceEntitySet.AddNavigationTarget(edmNavProperty, targetEntitySet);
			}
			catch (Exception)
			{
			}
		}

		public EdmEntityType GetEdmEntityType(string entityName, bool autoCreate = false, bool throwIfNotFound = true)
		{
			// Finding a name already on the stack means this lookup was reached again while
			// resolving the same entity, so it throws instead of recursing.
			if (_requestedEntities.Contains(entityName))
				throw new Exception("Circular reference found. (entity [" + entityName + "] was already requested.");
			try
			{
				_requestedEntities.Push(entityName);
				// Matches on exact Name; when names repeat, the first descriptor wins.
				var entity = _entitiesTypeInfo.Where(data => data.Name == entityName).FirstOrDefault();
				if (entity == null) throw new Exception("Unable to find EntityTypeInfo for entity [" + entityName + "]");
				EdmEntityType edmEntity;
				if (!_mapEntityTypeToEdmEntityType.TryGetValue(entity, out edmEntity))
				{
					if (!autoCreate)
					{
						if (throwIfNotFound) throw new Exception("Entity [" + entityName + "] is known but the matching EdmEntityType has not been created yet (and is not in the EdmModel).");
					}
					edmEntity = entity.ToEdmEntityType(NameSpace, this);
					AddEntityInModel(entity, edmEntity);
					AddEntityInContainer(edmEntity);
				}
				return edmEntity;
			}
			finally
			{
				_requestedEntities.Pop();
			}
		}

		public EdmEntitySet GetEdmEntitySet(EdmEntityType edmEntity)
		{
			// The dictionary indexer throws KeyNotFoundException when the type was never added to
			// the container.
			return _mapEdmEntityTypeToEdmEntitySet[edmEntity];
		}

	}
}
