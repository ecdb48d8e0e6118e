/*
 * Caches query results per user, entity and parameter set. The rows go to disk through a per-user
 * data writer. Database rows (user, user-and-entity link, parameter hash, data path) record where
 * each result lives and when it expires. The lookup helpers find a row or insert it; after a
 * duplicate-key failure from a concurrent insert they re-read once without inserting. A store
 * resolves that chain down to the data path, writes the file, then saves the new path and TTL,
 * while a read walks the same chain without creating anything and returns null for any miss,
 * expiry or timeout. Writers and readers in one process share a static pending-write table keyed
 * by the parameter row ID, so a reader waits for a running write to the same key before it reads
 * the path.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ZalviRo.Core.IO;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Data.Storage;
using ZalviRo.MS.OData.Data.Storage.InfraStructure;
using ZalviRo.MS.OData.Data.Storage.Xml;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache.InfraStructure.PendingWrites;


namespace ZalviRo.MS.OData.OrmCache
{
    /// <summary>
    /// Implements the IDataCache interface
    /// </summary>
    public class DataCache : IDataCache
    {
        /// <summary>
        /// User name substituted for entities flagged Global, so every caller shares one set of
        /// cache rows and files for them instead of one per user.
        /// </summary>
        private const string GlobalDataUser = "$GLOBAL$";

        #region Internal helpers implementation

        public static bool DontCompressData
        { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance in the process: a store registers an entry
        /// under the parameter row ID before writing the file and removes it when done, and reads
        /// of the same ID block on that entry.
        /// </summary>
        private static PendingCachedData _pendingCachedData = new PendingCachedData();

        /// <summary>
        /// Returns a new context to perform the desired operations
        /// </summary>
        private static CnDODataEntities GetContext()
        {
            return Common.GetContext();
        }

        /// <summary>
        /// Retrieves a particular user object, optionally creating it.
        /// </summary>
        public static User GetUser(CnDODataEntities context, string userName, bool autoCreate = true, bool reReadOnInsertDuplicate = true, bool throwIfNotFound = false)
        {
            // Users are scoped to the machine running this code, so the same name on two machines
            // gives two separate user rows.
            var machine = Common.GetMachine(context, Environment.MachineName);
            User result = context.Users.FirstOrDefault(data => data.Machine_ID == machine.ID && data.Name == userName);

            if (result == null)
            {
                // A new row is saved at once so its database ID is filled in, because the callers
                // use user.ID as a foreign key straight away.
                if (autoCreate)
                {
                    try
                    {
                        result = new User()
                        {
                            Machine_ID = machine.ID,
                            Name = userName
                        };
                        context.Users.Add(result);
                        context.SaveChanges();
                    }
                    catch (DbUpdateException ex)
                    {
                        // Detach the failed insert so that later SaveChanges calls on this same
                        // context do not try to insert it again.
                        context.Entry(result).State = EntityState.Detached;
                        if (Common.IsSqlServerDuplicateException(ex))
                        {
                            if (reReadOnInsertDuplicate)
                            {
                                // Another process likely inserted the same user first; re-reading
                                // with autoCreate false means this call cannot insert again, so
                                // there is only one retry, and it returns null if the row is still
                                // not visible.
                                return GetUser(context, userName, autoCreate: false, reReadOnInsertDuplicate: true);
                            }
                        }
                    }
                }
                else if (throwIfNotFound)
                {
                    Common.ThrowEntityNotFound<User>(new object[]
                        {
                            new KeyNameAndValue<Machine>
                                {
                                    Name = "Name",
                                    Value = machine.Name
                                },
                            new KeyNameAndValue<User>
                                {
                                    Name = "Name",
                                    Value = userName
                                }
                        },
                        MetadataExceptionEnum.AutoCreationNotEnabled);
                }
            }
            return result;
        }


        /// <summary>
        /// Retrieves a particular user and entity object, optionally creating them
        /// </summary>
        internal static UserAndEntity GetUserAndEntity(CnDODataEntities context,
            string userName,
            string nameSpace,
            string entityName,
            bool autoCreate = true,
            bool reReadOnInsertDuplicate = true)
        {
            // The user and the entity are resolved with the same autoCreate flag; if either is
            // missing while creation is off, the whole lookup returns null.
            var user = GetUser(context, userName, autoCreate);
            if (user == null)
            {
                return null;
            }
            var entity = Common.GetEntity(context, nameSpace, entityName, autoCreate);
            if (entity == null)
            {
                return null;
            }
            UserAndEntity result = context.UserAndEntities.Where(data => data.Entity_ID == entity.ID &&
                                                                         data.User_ID == user.ID).FirstOrDefault();
            if (result == null)
            {
                if (autoCreate)
                {
                    try
                    {
                        result = new UserAndEntity()
                                     {
                                         Entity_ID = entity.ID,
                                         User_ID = user.ID
                                     };

                        context.UserAndEntities.Add(result);
                        context.SaveChanges();
                    }
                    catch (DbUpdateException ex)
                    {
                        // duplicate? probably the savechanges call above was done
                        // while a concurrent process executed it...retry the whole
                        // method.. once
                        if (Common.IsSqlServerDuplicateException(ex))
                        {
                            if (reReadOnInsertDuplicate)
                            {
                                // The retry passes autoCreate false, and that value also reaches
                                // GetUser and Common.GetEntity, so nothing is inserted on the
                                // second pass.
                                return GetUserAndEntity(context,
                                                        userName,
                                                        nameSpace,
                                                        entityName,
                                                        autoCreate: false,
                                                        reReadOnInsertDuplicate: true);
                            }
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Retrieves a particular entity parameters value, optionally creating it
        /// </summary>
        internal static EntitiesParametersValue GetEntitiesParametersValue(CnDODataEntities context,
            UserAndEntity userAndEntity,
            byte[] parametersSHA1,
            bool autoCreate = true,
            bool reReadOnInsertDuplicate = true)
        {
            // The SHA1 byte array is compared inside the LINQ query, so the database matches it
            // against the stored hash value.
            EntitiesParametersValue result = context.EntitiesParametersValues
                .Where(data => data.UserAndEntity_ID == userAndEntity.ID &&
                               data.ParametersValuesSHA1 == parametersSHA1).FirstOrDefault();
            if (result == null)
            {
                if (autoCreate)
                {
                    try
                    {
                        result = new EntitiesParametersValue()
                                     {
                                         UserAndEntity_ID = userAndEntity.ID,
                                         ParametersValuesSHA1 = parametersSHA1
                                     };
                        context.EntitiesParametersValues.Add(result);
                        context.SaveChanges();
                    }
                    catch (DbUpdateException ex)
                    {
                        // duplicate? probably the savechanges call above was done
                        // while a concurrent process executed it...retry the whole
                        // method.. once
                        if (Common.IsSqlServerDuplicateException(ex))
                        {
                            if (reReadOnInsertDuplicate)
                            {
                                return GetEntitiesParametersValue(context,
                                                      userAndEntity,
                                                      parametersSHA1,
                                                      autoCreate: false, reReadOnInsertDuplicate: true);
                            }
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Retrieves a particular entity parameters value, optionally creating it
        /// </summary>
        internal static EntitiesParametersValue GetEntitiesParametersValue(CnDODataEntities context,
                                                                           string userName,
                                                                           string nameSpace,
                                                                           string entityName,
                                                                           byte[] parametersSHA1,
                                                                           bool autoCreate = true,
                                                                           bool reReadOnInsertDuplicate = true)
        {
            // autoCreate is passed down the whole chain, so reads, which pass false, never create
            // user, link or parameter rows.
            var userAndEntity = GetUserAndEntity(context, userName, nameSpace, entityName, autoCreate, reReadOnInsertDuplicate);
            if (userAndEntity == null)
            {
                // With auto-creation on, a null here means creation did not succeed, and it is
                // raised as an error; with it off, null simply means nothing has been cached yet.
                if (autoCreate)
                {
                    Common.ThrowUserEntityNotFound(userName, nameSpace, entityName);
                }
                return null;
            }

            var result = GetEntitiesParametersValue(context,
                                                    userAndEntity,
                                                    parametersSHA1,
                                                    autoCreate,
                                                    reReadOnInsertDuplicate);
            
            return result;
        }


        /// <summary>
        /// Retrieves a particular entity data path, optionally creating it
        /// </summary>
        internal static EntitiesDataPath GetEntitiesDataPath(CnDODataEntities context,
            EntitiesParametersValue entitiesParametersValue,
            bool autoCreate = true,
            bool reReadOnInsertDuplicate = true)
        {
            // Only the first matching path row is used, so each parameter row is treated as owning
            // a single data path.
            EntitiesDataPath result = context.EntitiesDataPaths
                .Where(data => data.EntityParametersValues_ID == entitiesParametersValue.ID).FirstOrDefault();
            if (result == null)
            {
                if (autoCreate)
                {
                    try
                    {
                        // A new path starts with an empty RelativePath: InternalGetEntityData
                        // reads that as "no data yet", and InternalStoreEntityData reads it as "no
                        // old file to remove".
                        result = new EntitiesDataPath()
                                     {
                                         EntityParametersValues_ID = entitiesParametersValue.ID,
                                         RelativePath = string.Empty
                                     };
                        context.EntitiesDataPaths.Add(result);
                        context.SaveChanges();
                    }
                    catch (DbUpdateException ex)
                    {
                        // duplicate? probably the savechanges call above was done
                        // while a concurrent process executed it...retry the whole
                        // method once
                        if (Common.IsSqlServerDuplicateException(ex))
                        {
                            if (reReadOnInsertDuplicate)
                            {
                                return GetEntitiesDataPath(context,
                                                           entitiesParametersValue,
                                                           autoCreate: false,
                                                           reReadOnInsertDuplicate: true);
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion


        #region Private helpers implementation


        /// <summary>
        /// Stores certain data
        /// </summary>
        private void InternalStoreEntityData(string userName,
                                             string nameSpace,
                                             string entityName,
                                             IEntityParametersValues entityParametersValues,
                                             IRowsProvider rowsProvider)
        {
            // The order of steps matters here. The pending entry is registered before the file is
            // written, and the file is written before the database points at it. The entry is
            // released in finally even when a step throws.
            using (CnDODataEntities context = Common.GetContext())
            {
                EntitiesParametersValue entitiesParametersValues = null;
                PendingCachedVeltaTix pendingCachedVeltaTixs = null;
                try
                {
                    // Entities are never created on store; an unknown entity is raised as an error
                    // through Common.ThrowEntityNotFound.
                    var entity = Common.GetEntity(context, nameSpace, entityName, autoCreate: false);
                    if (entity == null)
                    {
                        Common.ThrowEntityNotFound(nameSpace, entityName, MetadataExceptionEnum.AutoCreationNotEnabled);
                    }

                    // The Global bit swaps in GlobalDataUser before the writer and any row is
                    // resolved, so shared data is keyed and stored under one name.
                    bool isGlobal = ((entity.Flags & (int) EntityFlags.Global) != 0);
                    if (isGlobal)
                    {
                        // there's no reason to have user*entity*parameters
                        // it is all global
                        userName = GlobalDataUser;
                    }

                    var dataStore = GetDataWriter(userName);

                    // The hash predicted here keys the parameter row, so a later read finds that
                    // row only if its own hash of the same parameters matches this one.
                    var predictedData = dataStore.PredictRelativePathAndParametersSHA1(entityName, entityParametersValues);

                    // This is the name-based overload with autoCreate left true, so the user, the
                    // link and the parameter rows are created as needed.
                    entitiesParametersValues = GetEntitiesParametersValue(context,
                                                                          userName,
                                                                          nameSpace,
                                                                          entityName,
                                                                          predictedData.ParametersSha1);

                    // get a cache buster (anyone trying to read this will have
                    // to wait until we store the data and update the database
                    // accordingly)                
                    pendingCachedVeltaTixs = _pendingCachedData.GetOrCreatePendingCachedVeltaTix(entitiesParametersValues.ID);

                    // save the data first, before the database is updated
                    var fileData = dataStore.StoreData(rowsProvider,
                                                 nameSpace,
                                                 entityName,
                                                 entityParametersValues
                                                 );


                    // The text that gets stored is the parameters' string form in square brackets,
                    // e.g. "a=1" becomes "[a=1]", or "[]" when the parameters object is null.
                    string parametersValues = entityParametersValues==null?string.Empty:entityParametersValues.ToString();
                    if (entitiesParametersValues.ParametersValues != parametersValues)
                    {
                        entitiesParametersValues.ParametersValues = "[" + parametersValues + "]";
                    }

                    // A non-empty path already on the row means this store replaces earlier data,
                    // so the old file is removed first.
                    var entitiesDataPath = GetEntitiesDataPath(context, entitiesParametersValues);
                    if (!string.IsNullOrEmpty(entitiesDataPath.RelativePath) &&
                        !string.IsNullOrEmpty(entitiesDataPath.FileName))
                    {
                        // remove the file..
                        // this is a replace operation
                        dataStore.RemoveData(nameSpace,
                                             new RelativePathAndFileName
                                                 {
                                                     RelativePath = entitiesDataPath.RelativePath,
                                                     FileName = entitiesDataPath.FileName
                                                 });
                        // no context.SaveChanges() here: the database is only
                        // updated once the new data path has been set below
                    }
                    // Point the row at the new file; these values and the TTL below are written by
                    // the single SaveChanges at the end.
                    entitiesDataPath.RelativePath = fileData.RelativePath;
                    entitiesDataPath.FileName = fileData.FileName;
                    entitiesDataPath.CreationTimeUTC = DateTime.UtcNow; // used to compute expiration

                    // CachingRule may be null; the extension then returns the default caching
                    // behavior.
                    ICachingBehavior cachingBehavior = entity.CachingRule.ToCachingBehavior();

                    // The TTL is the gap between the creation time and the behavior's expiration
                    // date. For example, created at 10:00:00 and expiring at 10:05:30 gives 330
                    // seconds, and the int cast drops any fraction of a second.
                    DateTime absoluteExpirationUtc = cachingBehavior.GetExpirationDate(default(EntityRequestInfo), null);
                    double seconds = absoluteExpirationUtc.Subtract(entitiesDataPath.CreationTimeUTC.Value).TotalSeconds;
                    entitiesDataPath.TTLInSeconds = (int)seconds;
                    context.SaveChanges();
                }
                finally
                {
                    // Only reached when registration succeeded. Setting the ManualResetEvent
                    // releases every reader waiting on this ID, and removing the entry afterwards
                    // lets the next store create a fresh one.
                    if (pendingCachedVeltaTixs != null)
                    {
                        pendingCachedVeltaTixs.FinishedEvent.Set();
                        _pendingCachedData.Remove(entitiesParametersValues.ID);
                    }

                }
            }
        }


        /// <summary>
        /// Determines whether the cached data has expired
        /// </summary>
        private bool DataHasExpired(Entity entity, EntitiesDataPath entitiesDataPath, out bool becauseCachingBehaviorChanged)
        {
            // Rows missing either the TTL or the creation time are never reported as expired.
            becauseCachingBehaviorChanged = false;
            
            if (entitiesDataPath.TTLInSeconds != null &&
                entitiesDataPath.CreationTimeUTC != null)
            {
                // The stored expiry is the creation time plus the TTL; for example, created at
                // 10:00:00 with a TTL of 330 it expires at 10:05:30, and at or after that moment
                // the data is stale.
                DateTime absoluteExpirationUtc = entitiesDataPath.CreationTimeUTC.Value.AddSeconds(entitiesDataPath.TTLInSeconds.Value);
                DateTime now = DateTime.UtcNow;
                if (now >= absoluteExpirationUtc)
                {
                    return true;
                }

                // if there's a caching behavior provider, 
                // ask it if expired after the creation date, otherwise
                // just leave the default value for false (data did not expire)
                if (entity.CachingRule != null)
                {
                    // The entity's current rule is evaluated again from the original creation
                    // time, converted to local time, so a rule that now gives an earlier date than
                    // the stored TTL expires the data sooner.
                    var cachingBehavior = entity.CachingRule.ToCachingBehavior();
                    var expiryDate = cachingBehavior.GetExpirationDate(null, entitiesDataPath.CreationTimeUTC.Value.ToLocalTime());
                    if (now >= expiryDate)
                    {
                        // Tells the caller to persist the expiry, because the stored TTL alone
                        // would still treat the data as fresh.
                        becauseCachingBehaviorChanged = true;
                        return true;
                    }


                }
            }
            return false;
        }

        
        /// <summary>
        /// retrieves certain data
        /// </summary>
        private IRowsProvider InternalGetEntityData(string userName,
                                                    string nameSpace,
                                                    string entityName,
                                                    IEntityParametersValues entityParametersValues)
        {
            // The hash comes from the parameters themselves and has to match the SHA1 the store
            // predicted for the same values.
            byte[] parametersSha1 = entityParametersValues.GetParametersValuesSHA1();

            using (CnDODataEntities context = Common.GetContext())
            {
                // As on store, an unknown entity raises an error rather than being created.
                var entity = Common.GetEntity(context, nameSpace, entityName, autoCreate: false);
                if (entity == null)
                {
                    Common.ThrowEntityNotFound(nameSpace, entityName, MetadataExceptionEnum.AutoCreationNotEnabled);   
                }

                // Global entities are looked up under GlobalDataUser, matching the name the store
                // path used.
                bool isGlobal = ((entity.Flags & (int) EntityFlags.Global) != 0);
                if (isGlobal)
                {
                    // there's no reason to have user*entity*parameters
                    // it is all global
                    userName = GlobalDataUser;
                }

                // if the parameters value doesn't exist, it is because
                // we never cached the data in the first place, read it from the
                // data source
                EntitiesParametersValue entitiesParametersValues =
                    GetEntitiesParametersValue(context,
                                               userName,
                                               nameSpace,
                                               entityName,
                                               parametersSha1,
                                               autoCreate: false);

                if (entitiesParametersValues == null)
                {
                    return null;
                }

                // An entry here means a store for this key is running in this process; the read
                // waits up to 120000 ms (two minutes) for its finish signal and treats a timeout
                // as a miss.
                PendingCachedVeltaTix pendingCachedVeltaTixs = _pendingCachedData.Lookup(entitiesParametersValues.ID);
                if (pendingCachedVeltaTixs != null)
                {
                    // we should block until the processing is done...do NOT use pending
                    // cached data
                    if (!pendingCachedVeltaTixs.FinishedEvent.WaitOne(120000))
                    {
                        // abort..timedout
                        return null;
                    }
                }

                // This lookup never creates a row; a row with an empty RelativePath was created
                // but never filled with data.
                var entitiesDataPath = GetEntitiesDataPath(context, entitiesParametersValues, autoCreate: false);

                // determine if the data is expired?
                if (entitiesDataPath == null || string.IsNullOrEmpty(entitiesDataPath.RelativePath))
                {
                    return null;
                }

                bool becauseCachingBehaviorChanged;
                if (DataHasExpired(entity, entitiesDataPath, out becauseCachingBehaviorChanged))
                {
                    // expire it
                    // only do this if we did expire due to CachinBehavior
                    if (becauseCachingBehaviorChanged)
                    {
                        // A TTL of 0 makes the stored expiry equal to the creation time, so later
                        // reads fail the first DataHasExpired check without evaluating the rule
                        // again.
                        entitiesDataPath.TTLInSeconds = 0;
                        context.SaveChanges();
                    }
                    
                    // Every kind of expiry counts as a miss; the file stays where it is until the
                    // next store for this key removes it.
                    return null;
                }

                // Built with the same, possibly substituted, user name the store used, so the
                // reader resolves the same location.
                var dataReader = GetDataWriter(userName);

                IRowsProvider result = dataReader.GetData(nameSpace, new RelativePathAndFileName
                             {
                                 RelativePath = entitiesDataPath.RelativePath,
                                 FileName = entitiesDataPath.FileName
                             });
                return result;
            }
        }

        /// <summary>
        /// retrieves the implementation of the data store being used
        /// </summary>
        private IDataWriter GetDataWriter(string user)
        {
            // Returns a new disk writer on every call, bound to the given user name; both store
            // and read go through here.
            return new DiskDataWriter(user);
        }

        #endregion
        
        #region IDataCache implementation

        /// <summary>
        /// Public entry point; all the work happens in InternalStoreEntityData, and exceptions
        /// reach the caller with their original stack.
        /// </summary>
        public void StoreEntityData(IRowsProvider rowsProvider,
            string user,
            string nameSpace,
            string entityName,
            IEntityParametersValues entityParametersValues)
        {
            try
            {
                InternalStoreEntityData(user, nameSpace, entityName, entityParametersValues, rowsProvider);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null for a cache miss, for expired data, or for a wait on a pending write that
        /// timed out.
        /// </summary>
        public IRowsProvider GetEntityData(string user,
            string nameSpace,
            string entityName,
            IEntityParametersValues entityParametersValues)
        {
            try
            {
                return InternalGetEntityData(user, nameSpace, entityName, entityParametersValues);
            }
            catch (Exception)
            {
                throw;
            }

        }

        #endregion
    }
}
