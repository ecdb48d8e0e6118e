/*
 * Implements IDataCache by keeping cached row sets on disk and their bookkeeping in the database.
 * A cache key is the user, namespace, entity and a SHA1 of the parameter values. It maps through
 * User and Entity to UserAndEntity, then EntitiesParametersValue, then one EntitiesDataPath that
 * records the file, its creation time and its TTL. Stores write through DiskDataWriter, replace
 * any earlier file and compute the TTL from the entity's caching rule; reads return null on a
 * miss, a timeout or expiry. A static PendingCachedData lets a reader wait while a store for the
 * same parameters row is in progress, and each call opens and disposes its own context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache.InfraStructure.PendingWrites;
using ZalviRo.MS.OData.Data.Storage.InfraStructure;
using ZalviRo.MS.OData.Data.Storage;
using ZalviRo.MS.OData.Data.Storage.Xml;

namespace ZalviRo.MS.OData.OrmCache
{
    public class DataCache : IDataCache
    {
        /// <summary>
        /// Entities flagged as global are cached once under this name instead of per user, so all
        /// users share the same parameters and path rows.
        /// </summary>
        private const string GlobalDataUser = "$GLOBAL$";

        /// <summary>
        /// Keyed by EntitiesParametersValue ID; being static, it lets readers and writers in
        /// different DataCache instances see the same entries.
        /// </summary>
        private static PendingCachedData _pendingCachedData = new PendingCachedData();
        private static CnDODataEntities GetContext()
        {
            return ZalviRo.MS.OData.OrmCache.Common.GetContext();
        }

        public static bool DontCompressData { get; set; } = false;

        /// <summary>
        /// Return the Entities User definition
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static User GetUser(CnDODataEntities context, string userName, bool autoCreate = true, bool reReadOnInsertDuplicate = true, bool throwIfNotFound = false)
        {
            // Users are scoped to the current machine, whose row is created if missing regardless
            // of autoCreate.
            var machine =  ZalviRo.MS.OData.OrmCache.Common.GetMachine(context, System.Environment.MachineName);

            // First the User.
            var userObj = context.Users.Where((data => data.Machine_ID == machine.ID && data.Name == userName)).FirstOrDefault();
            if (userObj == null)
            {
                if (autoCreate)
                {
                    try
                    {
                        userObj = new User() { Machine_ID = machine.ID, Name = userName };
                        context.Users.Add(userObj);
                        context.SaveChanges();
                    }
                    catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                    {
                        // Detaches the Added user so later saves on this context do not retry it;
                        // on a duplicate, the recursive call reads without creating.
                        context.Users.Remove(userObj);
                        if(ex.IsSqlServerDuplicateException() &&
                            reReadOnInsertDuplicate)
                        {
                            // User could have been inserted by someone else, retry...
                            return GetUser(context, userName, false, true, false);
                        }
                    }
                }
                else if(throwIfNotFound)
                {
                    // Reached only when the user is missing and autoCreate is false; the message
                    // lists the machine name and the user name.
                    ZalviRo.MS.OData.OrmCache.Common.ThrowEntityNotFound<User>(
                        new object[] 
                        { 
                            new KeyNameAndValue<Machine>() { Name = "Name", Value = machine.Name },
                            new KeyNameAndValue<User>() { Name = "Name", Value = userName }
                        }, MetadataExceptionEnum.CachedEntityNotAvailable);
                }
            }
            return userObj;
        }

        /// <summary>
        /// Returns null if the user or entity is not found. With autoCreate false nothing is
        /// created along the way except the Machine row; otherwise one link row is created per user
        /// and entity pair.
        /// </summary>
        internal static UserAndEntity GetUserAndEntity(CnDODataEntities context, string userName, string nameSpace, string entityName, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            var userObj = GetUser(context, userName, autoCreate);
            if (userObj == null)
                return null;

            var entityObj = ZalviRo.MS.OData.OrmCache.Common.GetEntity(context, nameSpace, entityName, autoCreate);
            if (entityObj == null)
                return null;

            var retObj = context.UserAndEntities
                .Where((data => data.Entity_ID == entityObj.ID && data.User_ID == userObj.ID)).FirstOrDefault();
            if (retObj == null && autoCreate)
            {
                try
                {
                    retObj = new UserAndEntity() { Entity_ID = entityObj.ID, User_ID = userObj.ID };
                    context.UserAndEntities.Add(retObj);
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    // A duplicate insert re-resolves the whole chain by name with autoCreate
                    // false.
                    if (ex.IsSqlServerDuplicateException() &&
                        reReadOnInsertDuplicate)
                    {
                        // User entity could have been inserted by someone else, retry...
                        return GetUserAndEntity(context, userName, nameSpace, entityName, false, true);
                    }
                }
            }
            return retObj;
        }

        internal static EntitiesParametersValue GetEntitiesParametersValue(CnDODataEntities context, UserAndEntity userAndEntity, byte[] parametersSHA1, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            // The hash comparison runs in SQL, so the byte arrays are matched by content, not by
            // reference.
            var retObj = context.EntitiesParametersValues.Where((data => data.UserAndEntity_ID == userAndEntity.ID && data.ParametersValuesSHA1 == parametersSHA1)).FirstOrDefault();
            if (retObj == null && autoCreate)
            {
                try
                {
                    retObj = new EntitiesParametersValue() { UserAndEntity_ID = userAndEntity.ID, ParametersValuesSHA1 = parametersSHA1 };
                    context.EntitiesParametersValues.Add(retObj);
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    if (ex.IsSqlServerDuplicateException() &&
                        reReadOnInsertDuplicate)
                    {
                        // User entity could have been inserted by someone else, retry...
                        return GetEntitiesParametersValue(context, userAndEntity, parametersSHA1, false, true);
                    }
                }
            }
            return retObj;
        }

        /// <summary>
        /// With autoCreate true, an unresolved user-entity link throws a plain Exception. With
        /// autoCreate false it returns null, which the read path treats as a cache miss.
        /// </summary>
        internal static EntitiesParametersValue GetEntitiesParametersValue(CnDODataEntities context, string userName, string nameSpace, string entityName, byte[] parametersSHA1, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            var userAndEntity = GetUserAndEntity(context, userName, nameSpace, entityName, autoCreate, reReadOnInsertDuplicate);
            if (userAndEntity == null)
            {
                if (autoCreate)
                {
                    ZalviRo.MS.OData.OrmCache.Common.ThrowUserEntityNotFound(userName, nameSpace, entityName);
                }
                return null;
            }

            return GetEntitiesParametersValue(context, userAndEntity, parametersSHA1, autoCreate, reReadOnInsertDuplicate);
        }

        internal static EntitiesDataPath GetEntitiesDataPath(CnDODataEntities context, EntitiesParametersValue entitiesParametersValue, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            // Only the first path row for the parameters row is used.
            var retObj = context.EntitiesDataPaths.Where((data => data.EntityParametersValues_ID == entitiesParametersValue.ID)).FirstOrDefault();
            if (retObj == null && autoCreate)
            {
                try
                {
                    // An empty RelativePath marks a placeholder with no data yet;
                    // InternalGetEntityData treats it as a miss until a store fills it in.
                    retObj = new EntitiesDataPath() { EntityParametersValues_ID = entitiesParametersValue.ID, RelativePath = string.Empty };
                    context.EntitiesDataPaths.Add(retObj);
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    if (ex.IsSqlServerDuplicateException() && reReadOnInsertDuplicate)
                    {
                        // User entity could have been inserted by someone else, retry...
                        return GetEntitiesDataPath(context, entitiesParametersValue, false, true);
                    }
                }
            }
            return retObj;
        }

        /// <summary>
        /// The store runs in order: resolve the entity, pick the user, get or create the parameters
        /// row, register it as pending, write the data, then update the path row and save.
        /// </summary>
        private void InternalStoreEntityData(string userName, string nameSpace, string entityName, IEntityParametersValues entityParametersValues, IRowsProvider rowsProvider)
        {
            using (var context = ZalviRo.MS.OData.OrmCache.Common.GetContext())
            {
                EntitiesParametersValue entitiesParametersValue = null;
                PendingCachedVeltaTix pendingCachedVeltaTix = null;

                try
                {
                    // The entity must already exist; it is not created here, and a missing one
                    // throws MetadataException.
                    var entity = ZalviRo.MS.OData.OrmCache.Common.GetEntity(context, nameSpace, entityName, false);
                    if (entity == null)
                    {
                        ZalviRo.MS.OData.OrmCache.Common.ThrowEntityNotFound(nameSpace, entityName);
                    }

                    if ((entity.Flags & 1) != 0)     // That means global data.
                    {
                        userName = GlobalDataUser;
                    }

                    var dataWriter = GetDataWriter(userName);

                    // The writer predicts the parameters SHA1 before any data is written, so the
                    // parameters row and the pending entry exist before the slow write begins.
                    RelativePathAndParametersKey predict = dataWriter.PredictRelativePathAndParametersSHA1(entityName, entityParametersValues);

                    entitiesParametersValue = GetEntitiesParametersValue(context, userName, nameSpace, entityName, predict.ParametersSha1);


                    // From here until the finally block, readers for this parameters row wait on
                    // the pending entry instead of reading a half-written path.
                    pendingCachedVeltaTix = _pendingCachedData.GetOrCreatePendingCachedVeltaTix(entitiesParametersValue.ID);

                    var result = dataWriter.StoreData(rowsProvider, nameSpace, entityName, entityParametersValues);

                    string parValues = entityParametersValues == null ? string.Empty : entityParametersValues.ToString();
                    if (entitiesParametersValue.ParametersValues != parValues)
                    {
                        // Values are stored in brackets: "a=1" is saved as "[a=1]", and null
                        // parameters are saved as "[]".
                        entitiesParametersValue.ParametersValues = "[" + parValues + "]";
                    }

                    var entitiesDataPath = GetEntitiesDataPath(context, entitiesParametersValue);

                    // The earlier file is removed only when both its path and its file name are
                    // set, so a fresh placeholder row skips removal.
                    if (!string.IsNullOrEmpty(entitiesDataPath.RelativePath) &&
                        !string.IsNullOrEmpty(entitiesDataPath.FileName))
                    {
                        dataWriter.RemoveData(nameSpace, new RelativePathAndFileName() { RelativePath = entitiesDataPath.RelativePath, FileName = entitiesDataPath.FileName });
                    }

                    entitiesDataPath.RelativePath = result.RelativePath;
                    entitiesDataPath.FileName = result.FileName;
                    entitiesDataPath.CreationTimeUTC = DateTime.UtcNow;

                    var cachingBehavior = entity.CachingRule.ToCachingBehavior();
                    // The TTL is the rule's expiration minus the creation time, truncated to whole
                    // seconds. An expiration of 10:05:00.7 for a creation at 10:00:00 gives 300.
                    entitiesDataPath.TTLInSeconds = (int)(cachingBehavior.GetExpirationDate(null, null) - entitiesDataPath.CreationTimeUTC.Value).TotalSeconds;
                    context.SaveChanges();
                }
                finally
                {
                    // pendingCachedVeltaTix is set only after entitiesParametersValue, so the ID
                    // is available here. Waiters are released before the entry is removed, on
                    // success and on failure alike.
                    if (pendingCachedVeltaTix != null)
                    {
                        pendingCachedVeltaTix.FinishedEvent.Set();
                        _pendingCachedData.Remove(entitiesParametersValue.ID);
                    }
                }

            }
        }

        /// <summary>
        /// Returns true if data has expired.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="entitiesDataPath"></param>
        /// <returns>true = Expired.</returns>
        private bool DataHasExpired(Entity entity, EntitiesDataPath entitiesDataPath, out bool becauseCachingBehaviorChanged)
        {
            // Three tests run in order: the fixed TTL, a changed source modification time, and a
            // recomputed expiration under the current caching rule. Only the last sets
            // becauseCachingBehaviorChanged, and without a TTL or a creation time the data never
            // expires.
            becauseCachingBehaviorChanged = false;
            if (entitiesDataPath.TTLInSeconds != null)
            {
                if (entitiesDataPath.CreationTimeUTC != null)
                {
                    // For example, data created at 10:00:00 UTC with a TTL of 300 expires from
                    // 10:05:00 UTC; a TTL of 0 makes it expire at once.
                    var expireAt = entitiesDataPath.CreationTimeUTC.Value.AddSeconds(entitiesDataPath.TTLInSeconds.Value);
                    var localNowTime = DateTime.UtcNow;
                    if (localNowTime >= expireAt)
                    {
                        return true;
                    }

                    // Has the data source changed for the Entity before the normal expiration has arrived?
                    // If so, delete the cached data.
                    if(entity.ModificationTime != null)
                    {
                        if(entity.PreviousModificationTime != null)
                        {
                            // When the source has changed, PreviousModificationTime is advanced to
                            // the new value through a separate context, so later checks no longer
                            // see this change.
                            if (entity.ModificationTime.Value != entity.PreviousModificationTime.Value)
                            {
                                using (var context = ZalviRo.MS.OData.OrmCache.Common.GetContext())
                                {
                                    var refreshedEntity = context.Entities.Where((data => data.ID == entity.ID)).FirstOrDefault();
                                    if(refreshedEntity != null)
                                    {
                                        refreshedEntity.PreviousModificationTime = entity.ModificationTime;
                                        context.SaveChanges();
                                    }
                                }
                                return true;
                            }
                        }
                    }

                    if (entity.CachingRule != null)
                    {
                        // The expiration is recomputed from the stored creation time under the
                        // rule as it is now, so a rule shortened after the data was written can
                        // expire it early.
                        var cachingBehavior = entity.CachingRule.ToCachingBehavior();
                        var myUTC = entitiesDataPath.CreationTimeUTC.Value;
                        var changedExpireAt = cachingBehavior.GetExpirationDate(null, myUTC.ToLocalTime());
                        if (localNowTime >= changedExpireAt)
                        {
                            becauseCachingBehaviorChanged = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private IRowsProvider InternalGetEntityData(string userName, string nameSpace, string entityName, IEntityParametersValues entityParametersValues)
        {
            // The hash is computed here from the parameter values, while stores use the writer's
            // prediction; both must agree for a read to find the stored row.
            byte[] parametersSHA1 = PublicHelpers.GetParametersValuesSHA1(entityParametersValues);

            using (var context = ZalviRo.MS.OData.OrmCache.Common.GetContext())
            {
                // Lookups on this path pass autoCreate false, so a read adds no user, namespace,
                // entity, parameters or path rows; only the Machine row may be created.
                var entity = ZalviRo.MS.OData.OrmCache.Common.GetEntity(context, nameSpace, entityName, false);
                if (entity == null)
                {
                    ZalviRo.MS.OData.OrmCache.Common.ThrowEntityNotFound(nameSpace, entityName);
                }

                if ((entity.Flags & 1) != 0)     // That means global data.
                {
                    userName = GlobalDataUser;      
                }

                // A null parameters row, or later a null or empty path, means nothing has been
                // stored for this key, and the caller gets null.
                var entitiesParametersValue = GetEntitiesParametersValue(context, userName, nameSpace, entityName, parametersSHA1, false);
                if(entitiesParametersValue == null)
                {
                    return null;
                }

                PendingCachedVeltaTix tempPendingCachedVeltaTix = _pendingCachedData.Lookup(entitiesParametersValue.ID);

                // Wait data is being made available.
                if (tempPendingCachedVeltaTix != null)
                {
                    if (!tempPendingCachedVeltaTix.FinishedEvent.WaitOne(120000))     // (2 minutes max wait)
                    {
                        // Something is wrong.  Data not made available within time limit.
                        return null;
                    }
                }

                // Read after any wait, so it reflects the path saved by the store that just
                // finished.
                var entitiesDataPath = GetEntitiesDataPath(context, entitiesParametersValue, false);

                if (entitiesDataPath == null)
                    return null;

                if(string.IsNullOrEmpty(entitiesDataPath.RelativePath))
                {
                    return null;
                }

                bool becauseCachingBehaviorChanged = false;
                if (DataHasExpired(entity, entitiesDataPath, out becauseCachingBehaviorChanged))
                {
                    if (becauseCachingBehaviorChanged)
                    {
                        // Invalidate this data now to prevent subsequent checks.
                        entitiesDataPath.TTLInSeconds = 0;
                        // Storing a TTL of 0 makes the next DataHasExpired call stop at the first
                        // test.
                        context.SaveChanges();
                    }
                    return null;
                }

                // Uses the same user name as the store, including the global substitution, so it
                // is built like the writer that stored the data.
                var dataReader = GetDataWriter(userName);

                return dataReader.GetData(nameSpace, new RelativePathAndFileName() { RelativePath = entitiesDataPath.RelativePath, FileName = entitiesDataPath.FileName });
            }
        }

        private IDataWriter GetDataWriter(string user)
        {
            // A new writer is created for each call; no writer state is kept between calls.
            return new DiskDataWriter(user);
        }

        #region IDataCache Members

        public void StoreEntityData(IRowsProvider rowsProvider, string user, string nameSpace, string entityName, IEntityParametersValues entityParametersValues)
        {
            // Rethrowing with throw keeps the original stack trace, so callers see the same
            // exception as from InternalStoreEntityData.
            try
            {
                InternalStoreEntityData(user, nameSpace, entityName, entityParametersValues, rowsProvider);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null for a miss, a timed-out wait or expired data; callers cannot tell these
        /// cases apart.
        /// </summary>
        public IRowsProvider GetEntityData(string user, string nameSpace, string entityName, IEntityParametersValues entityParametersValues)
        {
            try
            {
                return InternalGetEntityData(user, nameSpace, entityName, entityParametersValues);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
