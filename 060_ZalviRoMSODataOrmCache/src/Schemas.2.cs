/*
 * Reads and writes entity metadata (columns, associations, relations and caching rules) through an
 * Entity Framework context, and serves the ISchemas members at the end of the class. Each public
 * entry point opens its own context, does its work and disposes the context. The private overloads
 * take a context so that several steps share one unit of work. Storing an entity sets its flags
 * and caching rule, then decides whether to replace its columns; replacing columns first removes
 * every association touching the entity. Associations are stored by a separate call that resolves
 * relation keys against stored column rows, so an entity's columns must exist before its
 * associations can be stored.
 */
namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Diagnostics.Contracts;
    using System.Data.Entity;
    using ZalviRo.MS.OData.Metadata;
    using ZalviRo.MS.OData.Configuration;
    using System.Data.Entity.Validation;
    using System.Data.Entity.Migrations;
    using ZalviRo.MS.OData.Data.Caching;

    public class Schemas : ISchemas
    {
        /// <summary>
        /// Static, so it is shared by every instance. When true, StoreSchema compares incoming
        /// fields with stored columns even when some columns exist. GetSchemas also passes it to
        /// Common.GetNameSpace.
        /// </summary>
        public static bool AutoCreateNameSpaces { get; set; }

        private static CnDODataEntities GetContext()
        {
            return Common.GetContext();
        }

        /// <summary>
        /// Results are ordered by ColNo, which StoreSchema numbers from 1 in the order fields were
        /// supplied, so this list reproduces that order.
        /// </summary>
        private static IList<Column> GetColumns(CnDODataEntities context, int entityId)
        {
            var columns = context.Columns.Where(data => data.Entity_ID == entityId).OrderBy(data => data.ColNo);
            var ret = columns.ToList();
            return ret;
        }

        /// <summary>
        /// The ID must belong to an existing entity, because its Associations collection is read
        /// without a null check. Associations are keyed by name, so a repeated name keeps only the
        /// last one.
        /// </summary>
        private static IList<IFieldInfo> GetSchema(CnDODataEntities context, int entityId, out IDictionary<string, Association> associations)
        {            
            var entity = context.Entities.Where(data => data.ID == entityId).FirstOrDefault();

            var columns = GetColumns(context, entityId);

            var ret = new List<IFieldInfo>();
            associations = new Dictionary<string, Association>();
            foreach (var column in columns)
            {
                ret.Add(column.ToFieldInfo());
            }
            foreach (var association in entity.Associations)
            {
                var expressiveAssociation = association.ToAssociation();
                associations[association.Name] = expressiveAssociation;
            }

            return ret;
        }

        /// <summary>
        /// When throwIfNotFound is false, a missing entity returns a null list and sets
        /// associations to null. Otherwise the lookup or ThrowEntityNotFound raises instead.
        /// </summary>
        private static IList<IFieldInfo> GetSchema(CnDODataEntities context, string nsName, string entityName, out IDictionary<string, Association> associations, 
            bool throwIfNotFound = true)
        {
            // Begin: entity
            var entity = Common.GetEntity(context, nsName, entityName, throwIfNotFound);
            if (entity == null)
            {
                if (throwIfNotFound)
                {
                    Common.ThrowEntityNotFound(nsName, entityName, MetadataExceptionEnum.EntityNotFound);
                }
                else
                {
                    associations = null;
                    return null;
                }
            }
            // End: entity

            var ret = GetSchema(context, entity.ID, out associations);

            return ret;
        }

        /// <summary>
        /// Returns the relation rows of one association in no particular order, as a materialized
        /// list.
        /// </summary>
        private static IList<Relation> GetRelations(CnDODataEntities context, int associationId)
        {
            var relations = context.Relations.Where(data => data.Association_ID == associationId);
            var ret = relations.ToList();

            return ret;
        }

        /// <summary>
        /// Only marks rows for removal; the caller's SaveChanges commits them. Both directions are
        /// matched, so links from other entities into this one go too.
        /// </summary>
        private static void DeleteAssociations(CnDODataEntities context, int entityId)
        {
            var associations = context.Associations.Where(data => (data.SourceEntity_ID == entityId) || (data.TargetEntity_ID == entityId));    // Deleting any association that targets this entity too.
            foreach (var association in associations)
            {
                context.Associations.Remove(association);
            }
        }

        /// <summary>
        /// Matches only associations leaving this entity. StoreAssociation can then rebuild them
        /// without dropping links that other entities point at it.
        /// </summary>
        private static void DeleteSourceAssociations(CnDODataEntities context, int entityId)
        {
            var associations = context.Associations.Where(data => (data.SourceEntity_ID == entityId));
            foreach (var association in associations)
            {
                context.Associations.Remove(association);
            }
        }

        /// <summary>
        /// A null behavior falls back to the default behavior. A stored rule is reused only when
        /// the assembly full name, type full name and configuration string all match. A new rule is
        /// saved at once so its ID exists before the caller copies it. That SaveChanges also
        /// commits anything already pending in the context.
        /// </summary>
        private static CachingRule GetOrCreateCachingRule(CnDODataEntities context, ICachingBehavior cachingBehavior)
        {
            CachingRule cachingRule;

            if (cachingBehavior == null)
            {
                cachingBehavior = CachingBehavior.DefaultCachingBehavior;
            }
            var type = cachingBehavior.GetType();
            var assemblyName = type.Assembly.FullName;
            var config = cachingBehavior.GetConfiguration();

            cachingRule = context.CachingRules.Where(data => (
                (data.Assembly == assemblyName) &&
                (data.TypeName == type.FullName) &&
                (data.Parameters == config))).FirstOrDefault();
            if (cachingRule == null)
            {
                cachingRule = new CachingRule()
                {
                     Assembly = assemblyName,
                     TypeName = type.FullName,
                     Parameters = config,
                     Description = cachingBehavior.ToString(),
                };
                context.CachingRules.Add(cachingRule);
                context.SaveChanges();
            }

            return cachingRule;
        }

        /// <summary>
        /// ColNo uses pre-increment, so three fields get 1, 2 and 3. KeyIndex is 1 only for
        /// KeyFieldInfo instances.
        /// </summary>
        private static void StoreSchema(CnDODataEntities context, Entity entity, IList<IFieldInfo> fieldsInfo)
        {
            int colNo = 0;
            foreach (var fieldInfo in fieldsInfo)
            {
                var column = new Column()
                {
                    Entity_ID = entity.ID,
                    ColNo = ++colNo,

                    Name = fieldInfo.Name,
                    Type = (int)fieldInfo.DdiType,
                    Length = fieldInfo.Length,
                    Scale = fieldInfo.Scale,
                    Nullable = fieldInfo.Nullable,
                    KeyIndex = (fieldInfo is KeyFieldInfo) ? 1 : 0,
                };

                context.Columns.Add(column);
            }
            
            // A SQL Server duplicate-key failure is swallowed and the method returns normally. Any
            // other update failure is rethrown.
            try
            {
                context.SaveChanges();
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                if (!Common.IsSqlServerDuplicateException(ex))
                {
                    throw; // system level exception.
                }
            }
        }

        /// <summary>
        /// Each flag of columnsUpdateMode is tested separately, so any combination is allowed.
        /// </summary>
        private static void StoreSchema(string nsName, string entityName, IList<IFieldInfo> fieldsInfo, EntityFlags entityFlags, ICachingBehavior cachingBehavior, 
            ColumnsUpdateMode columnsUpdateMode)
        {
            bool forceUpdateColumns = (columnsUpdateMode & ColumnsUpdateMode.ForceUpdateColumns) == ColumnsUpdateMode.ForceUpdateColumns;
            bool updateQueryBehavior = (columnsUpdateMode & ColumnsUpdateMode.UpdateQueryBehavior) == ColumnsUpdateMode.UpdateQueryBehavior;
            bool ignoreNullableAndKey = (columnsUpdateMode & ColumnsUpdateMode.IgnoreNullableAndKey) == ColumnsUpdateMode.IgnoreNullableAndKey;

            // An empty field list is rejected before any context is opened.
            if (fieldsInfo.Count <= 0)
            {
                throw new Exception("the entity [" + nsName + "." + entityName + "] does not have any column defined.");
            }

            var context = GetContext();
            try
            {
                // Begin: entity
                var entity = Common.GetEntity(context, nsName, entityName, true);
                if (entity == null)
                {
                    Common.ThrowEntityNotFound(nsName, entityName, MetadataExceptionEnum.EntityNotFound);
                }
                entity.Flags = (int)entityFlags;
                // The caching rule changes only when the caller supplies a behavior or the entity
                // has none (ID 0). Otherwise the stored rule is kept.
                if ((cachingBehavior != null) || (entity.CachingRule_ID == 0))
                {
                    var cachingRule = GetOrCreateCachingRule(context, cachingBehavior);
                    entity.CachingRule_ID = cachingRule.ID;
                }
                // End: entity

                var autosaveColumns = context.Columns.Where(data => (data.Entity_ID == entity.ID)).ToArray();

                // ForceUpdateColumns always rewrites. Without it, columns are compared only when
                // AutoCreateNameSpaces is set, no columns exist yet, or UpdateQueryBehavior is
                // set. In every other case the stored columns are kept as they are.
                var doSaveColumns = false;
                if (forceUpdateColumns)
                {
                    doSaveColumns = true;
                }
                else if (AutoCreateNameSpaces || (autosaveColumns.Length <= 0) || updateQueryBehavior)
                {
                    // A count mismatch alone forces a rewrite. For example, 0 stored columns and 3
                    // fields rewrite without any per-field comparison.
                    if (autosaveColumns.Length != fieldsInfo.Count)
                    {
                        doSaveColumns = true;
                    }
                    else
                    {
                        // Compares by position and ignores names, so renaming a field does not
                        // trigger a rewrite. The ignore flag is passed for three of Equals'
                        // options. The first difference stops the loop.
                        int index = 0;
                        foreach (var fieldInfo in fieldsInfo)
                        {
                            var autosaveColumn = autosaveColumns[index++];
                            var prevFieldInfo = autosaveColumn.ToFieldInfo();
                            if (!fieldInfo.Equals(prevFieldInfo, ignoreNullableAndKey, ignoreNullableAndKey, ignoreNullableAndKey, ignoreName: true))
                            {
                                doSaveColumns = true;
                                break;
                            }
                        }
                    }
                }
                if (doSaveColumns)
                {
                    DeleteAssociations(context, entity.ID);//important, columns can not be deleted once there is one action associated.
                    // Old column rows are removed in the same unit of work that adds the new ones.
                    // The inner StoreSchema then saves both.
                    foreach (var autosaveColumn in autosaveColumns)
                    {
                        context.Columns.Remove(autosaveColumn);
                    }
                    StoreSchema(context, entity, fieldsInfo);
                }
                // Commits the flags and caching rule even when the columns were left untouched.
                context.SaveChanges();
            }
            finally
            {
                if (context != null) context.Dispose();
            }

        }

        /// <summary>
        /// The name is decoded with FieldInfo.DecodeName before it is matched against stored names.
        /// No match yields 0, which is rejected. On an empty list, building the message reads
        /// columns[0] and throws an index exception instead.
        /// </summary>
        private static long GetColumnID(IList<Column> columns, string columnName)
        {
            var decodedColumnName = ZalviRo.MS.OData.Metadata.FieldInfo.DecodeName(columnName);
            long? columnID = columns.Where(data => data.Name == decodedColumnName).Select(data => data.ID).FirstOrDefault();
            if (!columnID.HasValue || (columnID.Value == 0))
            {
                throw new Exception("Column [" + columnName + "] not found in [" + columns[0].Entity.NameSpace.Name + "." + columns[0].Entity.Name + "].");
            }
            return columnID.Value;
        }

        /// <summary>
        /// important: must be called after a context SaveChanges on nameSpaces.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="nsName"></param>
        /// <param name="entityTypeInfo"></param>
        public static void StoreAssociation(CnDODataEntities context, string nsName, IEntityTypeInfo entityTypeInfo)
        {
            // BEGIN: nameSpace
            var nameSpace = Common.GetNameSpace(context, nsName, false, true);
            // The namespace must exist; this call gives false for the third argument that
            // GetSchemas fills from AutoCreateNameSpaces.
            if (nameSpace == null)
            {
                Common.ThrowEntityNotFound<NameSpace>(new object[] { new KeyNameAndValue<NameSpace>() { Name = "Name", Value = nsName }, }, MetadataExceptionEnum.DatabaseNameSpaceNotFound);
            }
            // END: nameSpace

            if (entityTypeInfo.Associations.Count <= 0)
            {
                // With no associations supplied, the method returns before any deletion, so
                // existing associations stay in place.
                return;
            }

            // BEGIN: entity
            var entity = Common.GetEntity(context, nsName, entityTypeInfo.Name, false);
            if (entity == null)
            {
                Common.ThrowEntityNotFound<Entity>(new object[] { new KeyNameAndValue<NameSpace>() { Name = "Name", Value = nsName },
                    new KeyNameAndValue<Entity>() { Name = "Name", Value = entityTypeInfo.Name }, }, MetadataExceptionEnum.EntityNotFound);
            }
            // END: entity

            // Every relation key is resolved before anything is removed or saved.
            foreach (var associationEntry in entityTypeInfo.Associations)
            {
                // Associations whose target entity does not exist are skipped both here and when
                // storing.
                var checkTargetEntity = Common.GetEntity(context, nsName, associationEntry.Value.TargetEntity, false);
                if (checkTargetEntity == null)
                {
                    continue;
                }
                var checkSourceColumns = GetColumns(context, entity.ID);
                var checkTargetColumns = GetColumns(context, checkTargetEntity.ID);
                foreach (var relation in associationEntry.Value.Relations)
                {
                    try
                    {
                        GetColumnID(checkSourceColumns, relation.SourceKey);
                        GetColumnID(checkTargetColumns, relation.TargetKey);
                    }
                    catch (Exception ex)
                    {
                        var exTxt = "An error occured while storing Association [" + associationEntry.Key + "] (" + associationEntry.Value.ToString() + ").";
                        throw new Exception(exTxt, ex);
                    }
                }
            }

            // Removes every outgoing association, including ones whose target was skipped above,
            // so those are dropped without being replaced.
            DeleteSourceAssociations(context, entity.ID);

            foreach (var associationEntry in entityTypeInfo.Associations)
            {
                var associationName = associationEntry.Key;
                var association = associationEntry.Value;
                var targetEntityName = association.TargetEntity;


                // BEGIN: targetEntity
                var targetEntity = Common.GetEntity(context, nsName, targetEntityName, false);
                // END: targetEntity

                if (targetEntity != null)
                {
                    // BEGIN: association
                    var dbAssociation = new Association()
                    {
                        Name = associationName,
                        SourceEntity_ID = entity.ID,
                        TargetEntity_ID = targetEntity.ID,
                        Multiplicity = (short)association.Multiplicity,
                    };
                    context.Associations.Add(dbAssociation);
                    context.SaveChanges();  // important, get Association_ID
                    // END: association

                    var sourceColumns = GetColumns(context, entity.ID);
                    var targetColumns = GetColumns(context, targetEntity.ID);

                    // BEGIN: DbRelation
                    foreach (var relation in association.Relations)
                    {
                        // Relations are only added here. The next association's SaveChanges, or
                        // the caller's, commits them. Any lookup failure is wrapped with the
                        // association's name.
                        try
                        {
                            var sourceColumnID = GetColumnID(sourceColumns, relation.SourceKey);
                            var targetColumnID = GetColumnID(targetColumns, relation.TargetKey);

                            var dbRelation = new Relation()
                            {
                                Association_ID = dbAssociation.ID,
                                SourceColumn_ID = sourceColumnID,
                                TargetColumn_ID = targetColumnID,
                            };
                            context.Relations.Add(dbRelation);
                        }
                        catch (Exception ex)
                        {
                            var exTxt = "An error occured while storing Association [" + dbAssociation.Name + "] (" + association.ToString() + ").";
                            throw new Exception(exTxt, ex);
                        }
                    }
                    // END: DbRelation
                }

            }
        }

        /// <summary>
        /// Uses its own context. The final SaveChanges commits the last association's relations and
        /// the deletions.
        /// </summary>
        public static void DoStoreAssociation(string nsName, IEntityTypeInfo entityTypeInfo)
        {
            using (var context = GetContext())
            {
                StoreAssociation(context, nsName, entityTypeInfo);
                context.SaveChanges();
            }
        }

        #region ISchemas implementation

        /// <summary>
        /// Opens a context just for this read and disposes it before the caller uses the result.
        /// </summary>
        public static IList<IFieldInfo> GetSchema(string nsName, string entityName, out IDictionary<string, Association> associations, bool throwIfNotFound = true)
        {
            using (var context = GetContext())
            {
                return GetSchema(context, nsName, entityName, out associations, throwIfNotFound);
            }
        }

        /// <summary>
        /// A missing namespace yields an empty list, not an error.
        /// </summary>
        private static IList<IEntityTypeInfo> GetSchemas(string nsName, GetSchemasMode mode = GetSchemasMode.Default)
        {
            using (var context = GetContext())
            {
                var retList = new List<IEntityTypeInfo>();
                var nameSpace = Common.GetNameSpace(context, nsName, ZalviRo.MS.OData.OrmCache.Schemas.AutoCreateNameSpaces, true);
                if (nameSpace == null)
                {
                    return retList;
                }
                // BEGIN: Entities
                foreach (var entity in nameSpace.Entities)
                {
                    IDictionary<string, Association> associations;
                    IList<IFieldInfo> fieldsInfo;
                    // NoColumns leaves Fields and Associations null, while name, flags, creation
                    // time and caching behavior are still filled.
                    if (mode == GetSchemasMode.NoColumns)
                    {
                        fieldsInfo = null;
                        associations = null;
                    }
                    else
                    {
                        fieldsInfo = GetSchema(context, entity.ID, out associations);
                    }

                    var entityTypeInfo = new EntityTypeInfo()
                    {
                        Name = entity.Name,
                        Fields = fieldsInfo,
                        Associations = associations,
                        CreationTimeUTC = entity.CreationTimeUTC,
                        EntityFlags = (EntityFlags)entity.Flags,
                        CachingBehavior = entity.CachingRule.ToCachingBehavior(),
                    };
                    retList.Add(entityTypeInfo);
                }
                // END: Entities
                return retList;
            }
        }

        /// <summary>
        /// Deleting a missing entity is a no-op. Associations in both directions are removed before
        /// the entity, in one SaveChanges.
        /// </summary>
        private static void DeleteEntity(string nsName, string entityName)
        {
            using (var context = GetContext())
            {
                var entity = Common.GetEntity(context, nsName, entityName, false);
                if (entity == null)
                {
                    return;
                }

                DeleteAssociations(context, entity.ID);

                context.Entities.Remove(entity);

                context.SaveChanges();
            }
        }

        #endregion

        #region ISchemas Members

        public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, ColumnsUpdateMode columnsUpdateMode)
        {
            StoreSchema(nameSpace, entityName, entityTypeInfo.Fields, entityTypeInfo.EntityFlags, entityTypeInfo.CachingBehavior, columnsUpdateMode);
        }

        /// <summary>
        /// Maps the booleans onto ColumnsUpdateMode and never sets UpdateQueryBehavior. For
        /// example, ignoreNullableAndKey false and forceUpdateColumns true give Default plus
        /// ForceUpdateColumns.
        /// </summary>
        public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, bool ignoreNullableAndKey = true, bool forceUpdateColumns = false)
        {
            ColumnsUpdateMode columnsUpdateMode = ColumnsUpdateMode.Default;
            if (forceUpdateColumns)
            {
                columnsUpdateMode |= ColumnsUpdateMode.ForceUpdateColumns;
            }
            if (ignoreNullableAndKey)
            {
                columnsUpdateMode |= ColumnsUpdateMode.IgnoreNullableAndKey;
            }
            StoreSchema(nameSpace, entityName, entityTypeInfo.Fields, entityTypeInfo.EntityFlags, entityTypeInfo.CachingBehavior, columnsUpdateMode);
        }

        public void StoreAssociations(string nameSpace, IEntityTypeInfo entityTypeInfo)
        {
            DoStoreAssociation(nameSpace, entityTypeInfo);
        }

        public IList<IEntityTypeInfo> GetEntitiesTypeInfo(string nameSpace)
        {
            // Uses the default mode, so columns and associations are loaded for each entity.
            return GetSchemas(nameSpace);
        }

        public IList<IEntityTypeInfo> GetEntitiesTypeInfoEx(string nameSpace, GetSchemasMode mode)
        {
            return GetSchemas(nameSpace, mode);
        }

        public void RemoveEntity(string nameSpace, string entityName)
        {
            DeleteEntity(nameSpace, entityName);
        }

        #endregion
    }
} 
