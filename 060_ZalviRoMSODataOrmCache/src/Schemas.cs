/*
 * Stores and reads entity schemas in the ORM cache database: columns, flags, modification times,
 * caching rules and associations between entities of one namespace. Public entry points open their
 * own context from Common.GetContext and dispose it, then call private helpers that share that
 * context and decide when to call SaveChanges. Storing a schema may replace all columns of an
 * entity, which also removes the associations where it is source or target, so associations must
 * be stored again through StoreAssociations after columns change. Reading rebuilds field and
 * association metadata from stored columns and relations through the Extensions conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.OrmCache
{
    /// <summary>
    /// Implements ISchemas with instance methods that forward to static helpers; the class keeps no
    /// instance state, only the static AutoCreateNameSpaces switch.
    /// </summary>
    public class Schemas : ISchemas
    {
        /// <summary>
        /// If automatic creation of namespaces is on, anu call requiring a namespace will create one.
        /// </summary>
        public static bool AutoCreateNameSpaces { get; set; }

        /// <summary>
        /// Callers wrap the returned context in a using block, so it is disposed when they return.
        /// </summary>
        private static CnDODataEntities GetContext()
        {
            return Common.GetContext();
        }

        #region caching-rule

        /// <summary>
        /// Finds the rule row matching the behavior's assembly full name, type full name and
        /// configuration string, and creates it when absent. A null behavior is first replaced by
        /// the default behavior, so a row for the default behavior can be created too.
        /// </summary>
        private static CachingRule GetOrCreateCachingRule(CnDODataEntities context, ICachingBehavior cachingBehavior)
        {
            // enforce a default behaviour if none is given
            if (cachingBehavior == null)
            {
                cachingBehavior = CachingBehavior.DefaultCachingBehavior;
            }

            // The runtime type of the behavior, not a declared type, identifies the rule.
            var type = cachingBehavior.GetType();
            var assemblyName = type.Assembly.FullName;
            // The configuration string is part of the match, so one behavior type with different
            // parameters gets a separate rule row.
            var config = cachingBehavior.GetConfiguration();

            // find 
            var rule = context.CachingRules.Where(data =>
                data.Assembly == assemblyName &&
                data.TypeName == type.FullName &&
                data.Parameters == config
                ).FirstOrDefault();

            // if automatic caching rule creation, create one now if needed
            if (rule == null)
            {
                rule = new CachingRule
                {
                    Assembly = assemblyName,
                    TypeName = type.FullName,
                    Parameters = config,
                    Description = cachingBehavior.ToString()
                };
                context.CachingRules.Add(rule);
                // The rule is saved at once so it has its database ID before the caller copies it
                // into Entity.CachingRule_ID.
                context.SaveChanges();
            }

            return rule;
        }

        #endregion


        #region column

        /// <summary>
        /// Columns are sorted by ColNo, which StoreSchema numbers from 1, so fields come back in
        /// the order they were stored.
        /// </summary>
        private static IList<Column> GetColumns(CnDODataEntities context, int entityId)
        {
            // get columns
            var columns = context.Columns.Where(data => data.Entity_ID == entityId)
                .OrderBy(data => data.ColNo)
                .ToList();
            return columns;
        }

        private static void StoreSchema(CnDODataEntities context, Entity entity, IList<IFieldInfo> fieldsInfo)
        {
            // Each field becomes one Column, with ColNo counting 1, 2, 3 in list order and
            // KeyIndex 1 for KeyFieldInfo and 0 otherwise. For example, fields [Id as key, Name]
            // become ColNo 1 KeyIndex 1 and ColNo 2 KeyIndex 0.
            var colNo = 0;
            foreach (var fieldInfo in fieldsInfo)
            {
                var column = new Column
                {
                    Entity_ID = entity.ID,
                    ColNo = ++colNo,
                    Name = fieldInfo.Name,
                    Type = (int)fieldInfo.DdiType,
                    Length = fieldInfo.Length,
                    Scale = fieldInfo.Scale,
                    Nullable = fieldInfo.Nullable,
                    KeyIndex = fieldInfo is KeyFieldInfo ? 1 : 0
                };
                context.Columns.Add(column);
            }
            // Add duplicate tolerance to avoid concurency issues where items can be created by multiple thread 
            // almost simultaneously.
            try
            {
                // This save also flushes every other pending change in the context, including the
                // column and association removals the caller queued.
                context.SaveChanges();
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException e)
            {
                // Any update error that Common does not classify as a SQL Server duplicate
                // propagates unchanged.
                if (!Common.IsSqlServerDuplicateException(e))
                {
                    throw;
                }
            }
        }

        // internal entry point for fields
        private static IList<IFieldInfo> GetSchema(CnDODataEntities context, int entityId, out IDictionary<string, Metadata.Association> associations)
        {
            // The entity is read by ID, and its Associations navigation collection supplies the
            // associations added below.
            var entity = context.Entities.Where(data => data.ID == entityId).FirstOrDefault();
            // get columns
            var columns = GetColumns(context, entityId);
            // set list and dictionary
            var fieldsInfo = new List<IFieldInfo>();
            // The out dictionary is always assigned here, so an entity without associations yields
            // an empty dictionary, not null.
            associations = new Dictionary<string, Metadata.Association>();
            foreach (var column in columns)
            {
                // Each column, in ColNo order, becomes a FieldInfo or a KeyFieldInfo according to
                // its KeyIndex.
                fieldsInfo.Add(column.ToFieldInfo());
            }
            // associations
            foreach (var _association in entity.Associations)
            {
                var association = _association.ToAssociation();
                // Associations are keyed by name, so a repeated name keeps the last association
                // read.
                associations[_association.Name] = association;
            }
            // return
            return fieldsInfo;
        }

        // public entry points requiring a context and a namespace-name + entity name
        private static IList<IFieldInfo> GetSchema(CnDODataEntities context, string nsName, string entityName, out IDictionary<string, Metadata.Association> associations, bool throwIfNotFound = true)
        {
            // get namespace and entity
            var entity = Common.GetEntity(context, nsName, entityName, throwIfNotFound);
            // With throwIfNotFound false, a missing entity yields null fields and null
            // associations instead of an error.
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
            return GetSchema(context, entity.ID, out associations);
        }

        // public entry point (used by tests)
        public static IList<IFieldInfo> GetSchema(string nsName, string entityName, out IDictionary<string, Metadata.Association> associations, bool throwIfNotFound = true)
        {
            // The context lives only for this call; the returned fields and associations are built
            // metadata objects, not tracked entities.
            using (var context = GetContext())
            {
                return GetSchema(context, nsName, entityName, out associations, throwIfNotFound);
            }
        }

        // add/update entity-schema
        private static void StoreSchema(string nsName, string entityName, DateTime? queryModificationTime, IList<IFieldInfo> fieldsInfo, EntityFlags entityFlags, ICachingBehavior cachingBehavior, ColumnsUpdateMode columnsUpdateMode)
        {
            // ForeceUpdate replaces columns without comparing. UpdateType, an empty stored set or
            // the global AutoCreateNameSpaces switch enable a comparison with the given fields,
            // and IgnoreNullabilityAndKeyIndex is handed to that comparison.
            var forceUpdate = columnsUpdateMode.HasFlag(ColumnsUpdateMode.ForeceUpdate);
            var updateType = columnsUpdateMode.HasFlag(ColumnsUpdateMode.UpdateType);
            var ignoreKeyAndLenght = columnsUpdateMode.HasFlag(ColumnsUpdateMode.IgnoreNullabilityAndKeyIndex);
            // An empty field list is rejected before any context is opened.
            if (fieldsInfo.Count <= 0)
            {
                throw new Exception("the entity [" + nsName + "." + entityName + "] does not have any column defined.");
            }
            using (var context = GetContext())
            {
                // get id
                var entity = Common.GetEntity(context, nsName, entityName, true);
                // A null entity is reported as EntityNotFound; columns are stored only for an
                // entity this lookup returns.
                if (entity == null)
                {
                    Common.ThrowEntityNotFound(nsName, entityName, MetadataExceptionEnum.EntityNotFound);
                }
                // The stored time is read before any change, so the logic below compares against
                // the value as stored.
                var storedLastModifTime = entity.ModificationTime;

                // Modification times change only when a non-null query time differs from the
                // stored one. For example, stored 10:00 with query 11:00 gives Previous 10:00 and
                // Modification 11:00; no stored time with query 11:00 gives 11:00 for both; an
                // equal or null query time leaves both as they are.
                if (queryModificationTime != null)
                {
                    var queryModifTime = queryModificationTime.Value;
                    if (queryModifTime != storedLastModifTime)
                    {
                        // If current lastModifiedTime is not null => shift it into existing PreviousNodifiedTime, and pass current
                        // new queryUpdateTime as new LastModifiedTime
                        if (storedLastModifTime != null)
                        {
                            entity.PreviousModificationTime = storedLastModifTime;
                        }
                        else
                        {
                            // No stored lastModifiedTime 
                            entity.PreviousModificationTime = queryModificationTime;
                        }
                        entity.ModificationTime = queryModificationTime;
                    }
                }
                // update flags if needed
                entity.Flags = (int)entityFlags;

                // update caching rule
                if (cachingBehavior == null && entity.CachingRule_ID == 0)
                {
                    // default caching now - nothing to do
                }
                else
                {
                    // The given behavior, or the default when it is null, is resolved to a rule
                    // row that is created and saved if missing, and the entity is pointed at that
                    // rule.
                    var cachingRule = GetOrCreateCachingRule(context, cachingBehavior);
                    entity.CachingRule_ID = cachingRule.ID;
                }

                // get fields - verify if 
                var fields = context.Columns.Where(data => data.Entity_ID == entity.ID).ToArray();
                // should we update columns? there should be no columns so we can update them
                var updateColumns = false;
                // if we force the update there is no use to test anything since we update the columns anyway
                if (forceUpdate)
                {
                    // A forced update skips the comparison and always replaces the stored columns.
                    updateColumns = true;
                }
                else if (AutoCreateNameSpaces || fields.Length == 0 || updateType)
                {
                    // different number? update
                    if (fields.Length != fieldsInfo.Count)
                    {
                        // This branch runs only under AutoCreateNameSpaces, UpdateType or an empty
                        // stored set; otherwise existing columns are kept even if they differ from
                        // the given fields. A different count, such as 3 stored against 4 given,
                        // replaces them without comparing further.
                        updateColumns = true;
                    }
                    else
                    {
                        // same number of fields - check each field
                        var fieldIndex = 0;
                        foreach (var fieldInfo in fieldsInfo)
                        {
                            // Stored columns are compared with the given fields position by
                            // position, each converted through ToFieldInfo so that key columns
                            // compare as KeyFieldInfo.
                            var readField = fields[fieldIndex++].ToFieldInfo();
                            // The IgnoreNullabilityAndKeyIndex flag fills the first three
                            // comparison options and true fills the last; one mismatch is enough
                            // to replace the whole column set.
                            if (!fieldInfo.Equals(readField, ignoreKeyAndLenght, ignoreKeyAndLenght, ignoreKeyAndLenght, true))
                            {
                                updateColumns = true;
                                break;
                            }
                        }
                    }
                }
                // should we delete columns
                if (updateColumns)
                {
                    // delete any existing association
                    DeleteAssociations(context, entity.ID);
                    // delete existing fields
                    foreach (var field in fields)
                    {
                        // Associations where the entity is source or target were queued for
                        // removal just before, since their relations point at the column IDs being
                        // replaced. Both removals reach the database through the save inside
                        // StoreSchema, which then inserts the new columns.
                        context.Columns.Remove(field);
                    }
                    // and store new fields
                    StoreSchema(context, entity, fieldsInfo);
                }
                // save
                context.SaveChanges();
            }
        }

        #endregion

        #region association

        /// <summary>
        /// Loads every relation row of one association into a list.
        /// </summary>
        private static IList<Relation> GetRelations(CnDODataEntities context, int associationId)
        {
            return context.Relations.Where(data => data.Association_ID == associationId).ToList();
        }

        /// <summary>
        /// Removals are only queued on the context; the caller's next SaveChanges commits them.
        /// </summary>
        private static void DeleteAssociations(CnDODataEntities context, int entityId)
        {
            // delete all associations that have that entity as the source or target
            var associations = context.Associations.Where(data => data.SourceEntity_ID == entityId || data.TargetEntity_ID == entityId);
            foreach (var association in associations)
            {
                context.Associations.Remove(association);
            }
        }

        /// <summary>
        /// Associations from other entities that target this entity stay, and the caller's next
        /// save commits the queued removals.
        /// </summary>
        private static void DeleteSourceAssociations(CnDODataEntities context, int entityId)
        {
            // delete all associations that have that entity as the source
            var associations = context.Associations.Where(data => data.SourceEntity_ID == entityId);
            foreach (var association in associations)
            {
                context.Associations.Remove(association);
            }
        }

        private static long GetColumnID(IList<Column> columns, string columnName)
        {
            // The given name is decoded with FieldInfo.DecodeName and compared exactly with stored
            // column names.
            var decodedColumnName = FieldInfo.DecodeName(columnName);
            var columnID = columns.Where(data => data.Name == decodedColumnName).Select(data => data.ID).FirstOrDefault();
            // An ID of 0, the default when no column matches, counts as not found and raises an
            // error naming the entity of the first column.
            if (columnID == default(long))
                throw new Exception("Column [" + columnName + "] not found in [" + columns[0].Entity.NameSpace.Name + "." + columns[0].Entity.Name + "].");
            return columnID;
        }

        /// <summary>
        /// Works in the caller's context; relation rows added after the last association save stay
        /// pending until the caller saves, as DoStoreAssociation does.
        /// </summary>
        public static void StoreAssociation(CnDODataEntities context, string nsName, IEntityTypeInfo entityTypeInfo)
        {
            // get namespace
            var ns = Common.GetNameSpace(context, nsName, false, true);
            // A missing namespace raises NameSpaceNotFound, with the namespace name as the key
            // detail.
            if (ns == null)
            {
                Common.ThrowEntityNotFound<NameSpace>(
                    new object[] 
                    {
                        new KeyNameAndValue<NameSpace> { Name = "Name", Value = nsName },
                    },
                    MetadataExceptionEnum.NameSpaceNotFound
                    );
            }

            // With no associations given nothing is changed, so existing stored associations are
            // kept.
            if (entityTypeInfo.Associations.Count > 0)
            {
                // get source entity
                var entity = Common.GetEntity(context, nsName, entityTypeInfo.Name, false);
                if (entity == null)
                {
                    Common.ThrowEntityNotFound<Entity>(
                        new object[] 
                        { 
                            new KeyNameAndValue<NameSpace> { Name = "Name", Value = nsName },
                            new KeyNameAndValue<Entity> { Name = "Name", Value = entityTypeInfo.Name }, 
                        },
                       MetadataExceptionEnum.EntityNotFound
                       );
                }
                // every relation key is resolved before anything is removed or saved
                foreach (var kvp in entityTypeInfo.Associations)
                {
                    // Target entities not found in the namespace are skipped here and again below,
                    // so an association to an unknown entity is not stored and raises no error.
                    var checkTargetEntity = Common.GetEntity(context, nsName, kvp.Value.TargetEntity, false);
                    if (checkTargetEntity != null)
                    {
                        var checkSourceColumns = GetColumns(context, entity.ID);
                        var checkTargetColumns = GetColumns(context, checkTargetEntity.ID);
                        foreach (var relationInfo in kvp.Value.Relations)
                        {
                            try
                            {
                                GetColumnID(checkSourceColumns, relationInfo.SourceKey);
                                GetColumnID(checkTargetColumns, relationInfo.TargetKey);
                            }
                            catch (Exception e)
                            {
                                // The column-lookup error is wrapped with the association name and
                                // description; at this point in the checking pass no existing
                                // association has been removed yet.
                                throw new Exception("An error occured while storing Association [" + kvp.Key + "] (" + kvp.Value.ToString() + ").", e);
                            }
                        }
                    }
                }
                // delete existing associations
                DeleteSourceAssociations(context, entity.ID);
                // get associations
                foreach (var kvp in entityTypeInfo.Associations)
                {
                    var associationInfoName = kvp.Key;
                    var associationInfo = kvp.Value;
                    var targetEntityTypeName = associationInfo.TargetEntity;
                    // get target entity
                    var targetEntity = Common.GetEntity(context, nsName, targetEntityTypeName, false);
                    if (targetEntity != null)
                    {
                        // store association
                        var association = new OrmCache.Association
                        {
                            Name = associationInfoName,
                            SourceEntity_ID = entity.ID,
                            TargetEntity_ID = targetEntity.ID,
                            Multiplicity = (short)associationInfo.Multiplicity
                        };
                        context.Associations.Add(association);
                        // Saved right away so association.ID is assigned before the relation rows
                        // reference it; this save also commits the removals queued by
                        // DeleteSourceAssociations.
                        context.SaveChanges();

                        //Load columns into list
                        var sourceColumns = GetColumns(context, entity.ID);
                        // Columns are reloaded for each association, since each one may target a
                        // different entity.
                        var targetColumns = GetColumns(context, targetEntity.ID);

                        // store relations
                        foreach (var relationInfo in associationInfo.Relations)
                        {
                            try
                            {
                                var sourceKeyColumnId = GetColumnID(sourceColumns, relationInfo.SourceKey);
                                var targetKeyColumnId = GetColumnID(targetColumns, relationInfo.TargetKey);

                                // store
                                var relation = new Relation
                                {
                                    Association_ID = association.ID,
                                    SourceColumn_ID = sourceKeyColumnId,
                                    TargetColumn_ID = targetKeyColumnId
                                };
                                // Relation rows are only added to the context; the next
                                // association's save or the caller's final SaveChanges writes
                                // them.
                                context.Relations.Add(relation);
                            }
                            catch (Exception e)
                            {
                                throw new Exception("An error occured while storing Association [" + association.Name + "] (" + associationInfo.ToString() + ").", e);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region CRUD

        /// <summary>
        /// Passes the mode through unchanged, unlike the bool overload, which can set only
        /// ForeceUpdate and IgnoreNullabilityAndKeyIndex.
        /// </summary>
        public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, ColumnsUpdateMode columnsUpdateMode)
        {
            StoreSchema(nameSpace, entityName, entityTypeInfo.QueryModificationTime, entityTypeInfo.Fields, entityTypeInfo.EntityFlags, entityTypeInfo.CachingBehavior, columnsUpdateMode);
        }

        public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, bool ignoreNullableAndKey = true, bool forceUpdateColumns = false)
        {
            // With the defaults (true, false) the mode is just IgnoreNullabilityAndKeyIndex.
            // UpdateType is never set here, so a comparison happens only under
            // AutoCreateNameSpaces or when no columns are stored.
            var mode = ColumnsUpdateMode.Undefined;
            if (forceUpdateColumns)
                mode |= ColumnsUpdateMode.ForeceUpdate;
            if (ignoreNullableAndKey)
                mode |= ColumnsUpdateMode.IgnoreNullabilityAndKeyIndex;
            StoreSchema(nameSpace, entityName, entityTypeInfo.QueryModificationTime, entityTypeInfo.Fields, entityTypeInfo.EntityFlags, entityTypeInfo.CachingBehavior, mode);
        }

        public void StoreAssociations(string nameSpace, IEntityTypeInfo entityTypeInfo)
        {
            DoStoreAssociation(nameSpace, entityTypeInfo);
        }

        public static void DoStoreAssociation(string nsName, IEntityTypeInfo entityTypeInfo)
        {
            using (var context = GetContext())
            {
                StoreAssociation(context, nsName, entityTypeInfo);

                // One context covers the whole store, and this final save writes the relation rows
                // added after the last association save.
                context.SaveChanges();
            }
        }
        #endregion

        #region Get multiple

        public IList<IEntityTypeInfo> GetEntitiesTypeInfo(string nameSpace)
        {
            // Equivalent to GetEntitiesTypeInfoEx with GetSchemasMode.All.
            return GetSchemas(nameSpace);
        }

        public IList<IEntityTypeInfo> GetEntitiesTypeInfoEx(string nameSpace, GetSchemasMode mode)
        {
            return GetSchemas(nameSpace, mode);
        }

        private static IList<IEntityTypeInfo> GetSchemas(string nsName, GetSchemasMode mode = GetSchemasMode.All)
        {
            using (var context = GetContext())
            {
                // set result
                var entityRules = new List<IEntityTypeInfo>();

                // get namespace id
                var ns = Common.GetNameSpace(context, nsName, AutoCreateNameSpaces, true);
                // AutoCreateNameSpaces is handed to Common.GetNameSpace; if no namespace comes
                // back, the result is an empty list rather than an error.
                if (ns == null)
                {
                    return entityRules;
                }
                else
                {
                    // get name from config
                    foreach (var _en in ns.Entities)
                    {
                        IList<IFieldInfo> readFields;
                        IDictionary<string, Metadata.Association> readAssociations;
                        // OnlyUsingCachingRules skips reading columns and associations and leaves
                        // Fields and Associations null; name, flags, creation time and caching
                        // behavior are still filled.
                        if (mode == GetSchemasMode.OnlyUsingCachingRules)
                        {
                            readFields = null;
                            readAssociations = null;
                        }
                        else
                        {
                            // get schema
                            readFields = GetSchema(context, _en.ID, out readAssociations);
                        }
                        // create the entityType Info
                        IEntityTypeInfo en = new EntityTypeInfo
                        {
                            Name = _en.Name,
                            Fields = readFields,
                            Associations = readAssociations,
                            CreationTimeUTC = _en.CreationTimeUTC,
                            EntityFlags = (EntityFlags)_en.Flags,
                            CachingBehavior = _en.CachingRule.ToCachingBehavior()
                        };
                        // Each entity's caching behavior is rebuilt from its rule row, or is the
                        // default when the entity has no rule.
                        entityRules.Add(en);
                    }
                }
                // return
                return entityRules;
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Remove the specified entity from OrmCache.
        /// </summary>
        /// <param name="nsName"></param>
        /// <param name="entityName"></param>
        /// <remarks>
        /// <para>WARNING: this method is only intended for test purposes. It will fail in deadlock conditions.</para>
        /// </remarks>
        private static void DeleteEntity(string nsName, string entityName)
        {
            using (var context = GetContext())
            {
                // get entity
                var entity = Common.GetEntity(context, nsName, entityName, false);
                // Deleting an unknown entity does nothing and raises no error.
                if (entity == null)
                {
                    return;
                }

                // Associations where the entity is source or target are queued for removal and
                // saved together with the entity removal.
                DeleteAssociations(context, entity.ID);
                context.Entities.Remove(entity);
                context.SaveChanges();
            }
        }

        public void RemoveEntity(string nameSpace, string entityName)
        {
            // Removes the entity and its associations, and returns quietly when the entity does
            // not exist.
            DeleteEntity(nameSpace, entityName);
        }
        #endregion
    }
}
