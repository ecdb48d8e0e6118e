/*
 * Caches tabular data in database tables and tracks each table as a CacheCatalog row with a
 * byte-array key, a state, a creation time and a TTL. LookupEntityData works out the keys and,
 * under a lock, finds or creates a catalog entry. The caller that creates an entry exports the
 * helper's data into a newly named table, builds indexes and marks the entry Valid. Callers that
 * find an InitInProgress entry poll until it settles, and every successful lookup returns a reader
 * over the entry's table. Entries move from InitInProgress to Valid or InitAborted, then to
 * PendingForCleanup, then to PendingForDelete once their table is dropped, and are finally removed
 * by ExpireEntityData, per-key cleanup or Cleanup. The log and the lock object are static and
 * shared by every instance, while the configuration is loaded lazily per instance.
 */
using ZalviRo.Core.Strings;
using ZalviRo.Core.Win32;
using ZalviRo.Core.Security.Principal;
using ZalviRo.TabularData.OrmCache.Config;
using ZalviRo.TabularData.OrmCache.Infrastructure;
using ZalviRo.TabularData.OrmCache.Infrastructure.Export;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.SqlServer;
using ZalviRo.Data.Reader;
using ZalviRo.Data.Reader.Reusable;
using ZalviRo.Data.SqlServer;
using ZalviRo.TabularData.OrmCache.Indexes;
using log4net;
using log4net.Config;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data.Entity;
using System.Data.SqlClient;
using ZalviRo.Core;

namespace ZalviRo.TabularData.OrmCache
{
    public class Cache
    {
        /// <summary>
        /// Prefix of every generated data table name; CheckNameIsACacheDataTableName requires it
        /// before any drop is issued.
        /// </summary>
        private const string TableResourceStartId = "TDC_";//TabularDataCache
        /// <summary>
        /// Schema name that GetPrefixForTargetTable uses for Scope.Global tables.
        /// </summary>
        private const string GlobalSchema = "$GLOBAL$";
        /// <summary>
        /// Resource name that Cleanup passes to LockUnlock.AcquireLock, so every Cleanup call locks
        /// on the same resource.
        /// </summary>
        private const string CleanupResourceName = "ZALVIRO_TDC_CLEANUP_LOCK";

        /// <summary>
        /// Backoff thresholds for WaitForDataReady: once the poll count passes an entry's Count,
        /// the sleep grows to at least its TickCount in milliseconds.
        /// </summary>
        private static Delay[] _delays;
        /// <summary>
        /// Guards the static log field, log4net initialisation and the Azure detection.
        /// </summary>
        private static object _lockObj;
        private OrmCacheConfig _config;
        private static ILog _ormCacheLog;
        /// <summary>
        /// Null until DetectAzureConnection runs or the internal setter assigns it; after that,
        /// detection is skipped.
        /// </summary>
        private bool? _sqlAzureConnection;

        /// <summary>
        /// Sets process-wide defaults: both the debug text and the early table path are stored
        /// unless a caller turns them off.
        /// </summary>
        static Cache()
        {
            // Traced through WaitForDataReady: polls 1–10 sleep 1000 ms, 11–30 sleep 2000 ms,
            // 31–100 sleep 5000 ms, and later polls sleep 10000 ms. The delay only ever grows.
            _delays = new Delay[] { new Delay() { Count = 10, TickCount = 2000 }, new Delay() { Count = 30, TickCount = 5000 }, new Delay() { Count = 100, TickCount = 10000 } };
            _lockObj = new object();
            _ormCacheLog = null;
            StoreDebugInfo = true;
            StoreDataTablePathImmediately = true;
        }

        /// <summary>
        /// When true, ExportData writes cacheHelper.ToString(user name) into the entry's Info.Debug
        /// field. The setting is static and so affects every instance.
        /// </summary>
        public static bool StoreDebugInfo { get; set; }
        /// <summary>
        /// When true, ExportData saves the intended table path in cc.Data before exporting, which
        /// lets a failed export drop the partly built table. When false, a failure leaves no path
        /// to drop.
        /// </summary>
        public static bool StoreDataTablePathImmediately { get; set; }

        /// <summary>
        /// Replaces the configuration; the Config getter loads from file only while _config is
        /// null.
        /// </summary>
        public void SetConfig(OrmCacheConfig config)
        {
            this.Config = config;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cache"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public Cache(OrmCacheConfig config = null)
        {
            // With no config, _config stays null and the Config getter loads it from the
            // configuration file on first access.
            if (config != null)
                SetConfig(config);
        }

        /// <summary>
        /// Occurs when [on data exported].
        /// </summary>
        public event DataExportedHandler OnDataExported;

        /// <summary>
        /// Returns a reader over the cached table for the helper's data, building the table first
        /// when no live entry exists. The returned reader receives the reference taken here. On
        /// failure the lock and the reference are released before ManageException unwraps the
        /// error.
        /// </summary>
        public DbDataReader LookupEntityData(IOrmCacheHelper cacheHelper,IIndexesDefinition indexes,string synonym)
        {
            // Both objects are handed over by LookupOrCreateEntryInCacheCatalog. readLock receives
            // the write lock that is taken only when a new entry is created, and otherwise stays
            // null.
            AddRemoveReference reference = null;
            LockUnlock readLock = null;
            try
            {
                byte[] globalKey, keyForNR_LOCK;
                // mainKey identifies the data for the requested scope, globalKey is set only for
                // UserOrGlobal, and keyForNR_LOCK is the user-independent identifier used as the
                // lookup lock resource.
                byte[] mainKey = CalcKeys(cacheHelper, out globalKey, out keyForNR_LOCK);
                DbDataReader reader;
                using (ZalviRoWebServicesEntities context = this.GetContext(true))
                {
                    bool waitForDataOnly;
                    CacheCatalog cc = LookupOrCreateEntryInCacheCatalog(context, mainKey, globalKey, keyForNR_LOCK, cacheHelper, out waitForDataOnly, out reference, out readLock);
                    // True when an existing Valid or InitInProgress entry was found, so this
                    // caller only waits for it and does not export.
                    if (waitForDataOnly)
                    {
                        // An entry that is already Valid needs no polling.
                        if (cc.State != (int)CacheCatalogState.Valid)
                            WaitForDataReady(context, cc);
                    }
                    else
                    {
                        Scope scope = cacheHelper.Scope;
                        // cc.Key == globalKey compares array references. The entry created in this
                        // branch holds mainKey, so UserOrGlobal resolves to User here.
                        if (scope == Scope.UserOrGlobal)
                        {
                            if (cc.Key == globalKey)
                                scope = Scope.Global;
                            else
                                scope = Scope.User;
                        }

                        // Disposing the write lock after the export lets waiters in
                        // WaitForDataReady acquire it. A using block over a null lock is allowed
                        // and does nothing.
                        using (readLock)
                            ExportData(context, cc, cacheHelper, scope, indexes,synonym);
                    }
                    // Persists the state that ExportData or the waiting step left on cc before the
                    // reader is built.
                    context.SaveChanges();
                    // When reference is still null and reference counting is enabled,
                    // CreateDbDataReader adds one. This covers entries that were InitInProgress
                    // when found.
                    reader = CreateDbDataReader(context, cc, reference);
                    return reader;
                }
            }
            catch (Exception ex)
            {
                // No reader owns the lock or the reference after a failure, so both are released
                // here.
                if (readLock != null) readLock.Dispose();
                if (reference != null) reference.Dispose();
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Marks the Valid entries for the helper's key as PendingForCleanup and tries to drop them
        /// at once. Entries still referenced by readers stay pending until a later cleanup. A
        /// single concrete key is needed, so UserOrGlobal is rejected.
        /// </summary>
        public void ExpireEntityData(IOrmCacheHelper cacheHelper)
        {
            try
            {
                if (cacheHelper.Scope == Scope.UserOrGlobal)
                    throw new ArgumentException("Scope can't be Scope.UserOrGlobal when expiring an entity data.");
                byte[] unused1, keyForWriteLock;
                byte[] mainKey = CalcKeys(cacheHelper, out unused1, out keyForWriteLock);
                using (ZalviRoWebServicesEntities context = this.GetContext(true))
                {
                    // Locks on the same global identifier that lookups use, so expiry and lookup
                    // of the same data do not interleave.
                    using (LockUnlock.AcquireLock(CreateDbConnectionProvider(), keyForWriteLock, this.Config.LookupEntryLockRetry))
                    {
                        // The byte-array comparison is part of the LINQ to Entities query and is
                        // evaluated by the database.
                        List<CacheCatalog> candidates = context.CacheCatalogs.Where(data => data.Key == mainKey && data.State == (int)CacheCatalogState.Valid).ToList();
                        foreach (CacheCatalog candidate in candidates)
                            candidate.State = (int)CacheCatalogState.PendingForCleanup;

                        context.SaveChanges();
                        // Drops the tables of this key's unreferenced pending entries and removes
                        // their rows. Errors other than an invalid table name are swallowed, so
                        // the expiry itself still counts as done.
                        TryCleanupKey(context, mainKey, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Sweeps every key: selects expired, aborted and pending entries, drops their tables and
        /// deletes the catalog rows whose drop succeeded.
        /// </summary>
        public int Cleanup(int gracePeriodInMinutes = 1)
        {
            try
            {
                using (ZalviRoWebServicesEntities context = this.GetContext(true))
                {
                    using (LockUnlock.AcquireLock(CreateDbConnectionProvider(), CleanupResourceName, this.Config.Cleanup.CleanupLockRetry))
                    {
                        IList<CacheCatalog> tablesToDelete = GetOldEntriesToDelete(context, gracePeriodInMinutes);
                        IList<CacheCatalog> tablesDropped = DropOldTables(context, tablesToDelete);
                        foreach (CacheCatalog entry in tablesDropped)
                            context.CacheCatalogs.Remove(entry);
                        context.SaveChanges();
                        // Returns how many unreferenced pending entries were selected, not how
                        // many rows were removed. For example, 5 selected with 1 failed drop still
                        // returns 5.
                        return tablesToDelete.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Unwraps the SqlException from an Entity Framework update error, so callers see the SQL
        /// error number; any other exception is returned unchanged.
        /// </summary>
        private static Exception ManageException(Exception ex)
        {
            if (ex is DbUpdateException)
            {
                SqlException sqlEx = (ex as DbUpdateException).GetSqlException();
                if (sqlEx != null)
                    return sqlEx;
            }
            return ex;
        }

        /// <summary>
        /// Returns live entries for the key or keys: those not yet past CreationTimeUTC +
        /// TTLInMinutes and not pending cleanup or delete, plus every InitInProgress entry whatever
        /// its age. When both keys are given, entries under mainKey win. For example, with a Valid
        /// user entry and a Valid global entry only the user one is returned, and with only the
        /// global one, that one is returned.
        /// </summary>
        private IList<CacheCatalog> GetCandidates(ZalviRoWebServicesEntities context, byte[] mainKey, byte[] globalKey)
        {
            IList<CacheCatalog> ret;
            if (globalKey == null)
            {
                ret = context.CacheCatalogs.Where(
                    data => data.Key == mainKey &&
                    ((DbFunctions.AddMinutes(data.CreationTimeUTC, data.TTLInMinutes) > DateTime.UtcNow && data.State != (int)CacheCatalogState.PendingForCleanup && data.State != (int)CacheCatalogState.PendingForDelete) ||
                    data.State == (int)CacheCatalogState.InitInProgress)).ToList();
            }
            else
            {
                ret = context.CacheCatalogs.Where(
                    data => (data.Key == mainKey || data.Key == globalKey) &&
                    ((DbFunctions.AddMinutes(data.CreationTimeUTC, data.TTLInMinutes) > DateTime.UtcNow && data.State != (int)CacheCatalogState.PendingForCleanup && data.State != (int)CacheCatalogState.PendingForDelete) ||
                    data.State == (int)CacheCatalogState.InitInProgress)).ToList();

                // The key comparison runs in memory after ToList, so it uses structural equality
                // on the byte contents rather than array references.
                List<CacheCatalog> candidatesWithTheLocalScope = ret.Where(data => ((IStructuralEquatable)data.Key).Equals(mainKey, StructuralComparisons.StructuralEqualityComparer)).ToList();
                if (candidatesWithTheLocalScope.Count > 0)
                    ret = candidatesWithTheLocalScope;
            }
            return ret;
        }

        /// <summary>
        /// Finds a usable entry or creates an InitInProgress one, all while holding the lock on
        /// keyForNR_LOCK. waitForDataOnly reports which path was taken. On creation, the write lock
        /// on mainKey is handed to the caller, who must dispose it once the export ends.
        /// </summary>
        private CacheCatalog LookupOrCreateEntryInCacheCatalog(ZalviRoWebServicesEntities context, byte[] mainKey, byte[] globalKey, byte[] keyForNR_LOCK, IOrmCacheHelper cacheHelper, out bool waitForDataOnly, out AddRemoveReference reference, out LockUnlock writeLock)
        {
            bool retryWithExclusiveLockOnItem = true;
            bool retry = false;
            reference = null;
            writeLock = null;
            try
            {
                using (LockUnlock.AcquireLock(CreateDbConnectionProvider(), keyForNR_LOCK, Config.LookupEntryLockRetry))
                {
                    do
                    {
                        // Expired and pending entries for this key are dropped first, so stale
                        // rows do not appear among the candidates.
                        TryCleanupKey(context, mainKey, 1);
                        waitForDataOnly = true;
                        retry = false;
                        IList<CacheCatalog> candidates = GetCandidates(context, mainKey, globalKey);
                        // Only Valid or InitInProgress entries are usable. An unexpired
                        // InitAborted entry that GetCandidates may return is skipped here.
                        CacheCatalog first = candidates.Where(data => data.State == (int)CacheCatalogState.Valid || data.State == (int)CacheCatalogState.InitInProgress).FirstOrDefault();
                        if (first != null)
                        {
                            // An InitInProgress entry has no table yet, so only Valid entries are
                            // checked for a database object named by cc.Data.
                            if (first.State != (int)CacheCatalogState.InitInProgress && !context.GetObjectID(first.Data).First().HasValue)
                            {
                                //table no longer exist
                                first.State = (int)CacheCatalogState.PendingForDelete;
                                context.SaveChanges();
                                // continue with the loop
                            }
                            else
                            {
                                // A reference is added only for a Valid entry; for an
                                // InitInProgress one, CreateDbDataReader adds it after the wait.
                                if (first.State == (int)CacheCatalogState.Valid && !this.Config.DisableReferenceCount)
                                    reference = AddRemoveReference.AddReference(this, context, first);
                                return first;
                            }
                        }

                        waitForDataOnly = false;
                        try
                        {
                            // The write lock on mainKey stays held through the export.
                            // WaitForDataReady treats a successful acquire of it as a sign that no
                            // exporter is running.
                            if (!this.Config.DisableWriteLock)
                                writeLock = LockUnlock.AcquireWriteLock(CreateDbConnectionProvider(), mainKey, 1);
                            CacheCatalog newOne = new CacheCatalog()
                            {
                                Key = mainKey,
                                CreationTimeUTC = DateTime.UtcNow,
                                State = (int)CacheCatalogState.InitInProgress,
                                TTLInMinutes = cacheHelper.TTLInMinutes
                            };
                            context.CacheCatalogs.Add(newOne);
                            context.SaveChanges();
                            // Adds the entry's Reference row with a count of zero. If that fails,
                            // the entry is marked InitAborted and the error is rethrown.
                            GetOrCreateReference(context, newOne);
                            return newOne;
                        }
                        catch (DbUpdateConcurrencyException)
                        {
                            // The caller never receives the write lock when creation fails, so it
                            // is released on every failure path.
                            if (writeLock != null) writeLock.Dispose();
                            throw;
                        }
                        catch (DbUpdateException ex)
                        {
                            if (writeLock != null) writeLock.Dispose();
                            SqlException sqlEx = ex.GetSqlException();
                            if (sqlEx == null)
                                throw;
                            // Only SQL error number 52601 leads to a retry, and only on the first
                            // pass, because retryWithExclusiveLockOnItem is cleared below.
                            if (sqlEx.Number == 52601)
                            {
                                if (retryWithExclusiveLockOnItem)
                                    retry = true;
                            }
                            else
                                throw;
                        }
                        catch (Exception)
                        {
                            if (writeLock != null) writeLock.Dispose();
                            throw;
                        }
                        retryWithExclusiveLockOnItem = false;
                    } while (retry);
                }
            }
            catch (Exception)
            {
                // Releases a reference taken for a found entry if anything later in the lookup
                // throws.
                if (reference != null) reference.Dispose();
                throw;
            }
            // Reached when the loop ends without returning, for example when error 52601 occurs
            // again on the second pass.
            throw new Exception("LookupOrCreateEntryInCacheCatalog: unexpected behavior.");
        }

        /// <summary>
        /// Adds a new Reference row with a count of zero for the entry and saves it. On a failed
        /// save it removes the row, marks the entry InitAborted and stores the unwrapped error
        /// message in the entry's Info. Each of these steps is best effort, and the original
        /// exception is rethrown.
        /// </summary>
        private Reference GetOrCreateReference(ZalviRoWebServicesEntities context, CacheCatalog cc)
        {
            Reference reference = new Reference() { CacheCatalog_ID = cc.ID, ReferenceCount = 0 };
            context.References.Add(reference);
            try
            {
                context.SaveChanges();
            }
            catch (Exception ex1)
            {
                //clean before return
                try
                {
                    context.References.Remove(reference);
                    cc.State = (int)CacheCatalogState.InitAborted;
                    context.SaveChanges();
                }
                catch (Exception) { }
                try
                {
                    Info info = GetOrCreateInfo(context, cc);
                    Exception serviceException = ManageException(ex1);
                    info.Msg = serviceException.Message;
                    context.SaveChanges();
                }
                catch (Exception) { }
                throw;
            }
            return reference;
        }

        /// <summary>
        /// Polls the entry until it leaves InitInProgress, with a growing sleep between polls. It
        /// returns normally for Valid, and throws for InitAborted, PendingForCleanup or
        /// PendingForDelete, or when the row disappears. With DisableWriteLock set, an entry whose
        /// exporter has stopped is never marked aborted, so the wait continues until another
        /// process changes its state.
        /// </summary>
        private void WaitForDataReady(ZalviRoWebServicesEntities context, CacheCatalog cc)
        {
            int delay = 1000;
            int count = 0;
            bool tryToRestoreState;
            while (cc.State == (int)CacheCatalogState.InitInProgress)
            {
                count++;
                // For example, on poll 31 both the 10 and 30 thresholds are passed, so the delay
                // becomes 5000 ms.
                for (int i = 0; i < _delays.Length; i++)
                    if (count > _delays[i].Count)
                        if (delay < _delays[i].TickCount)
                            delay = _delays[i].TickCount;

                Thread.Sleep(delay);
                tryToRestoreState = false;
                // Probes the write lock on the first poll and on every poll after the tenth.
                if (1 == count || count > 10)
                {
                    if (!Config.DisableWriteLock)
                    {
                        try
                        {
                            // The lock is released immediately; only the fact that it could be
                            // acquired matters. A DbException from the attempt leaves
                            // tryToRestoreState false.
                            using (LockUnlock.AcquireWriteLock(CreateDbConnectionProvider(), cc.Key, 1))
                            {
                                tryToRestoreState = true;
                            }
                        }
#pragma warning disable RECS0022 // "A catch clause that catches 'System.Exception' and has an empty body"
                        catch (DbException)
#pragma warning restore RECS0022 // "A catch clause that catches 'System.Exception' and has an empty body"
                        {
                        }
                    }
                }
                // Re-reads the row by ID. A null result means the entry was removed while this
                // caller waited.
                cc = context.CacheCatalogs.Where(data => data.ID == cc.ID).FirstOrDefault();
                if (cc == null)
                    throw new Exception("The entry was deleted while waiting for data to be ready.");
                // Reload is needed because the context already tracks this entity, and a query
                // alone would not refresh its values.
                context.Entry(cc).Reload();
                // The row is still InitInProgress while nobody holds its write lock, so the
                // exporter is treated as gone and the entry is marked InitAborted with an
                // explanatory message.
                if (cc.State == (int)CacheCatalogState.InitInProgress && tryToRestoreState)
                {
                    cc.State = (int)CacheCatalogState.InitAborted;
                    Info info = GetOrCreateInfo(context, cc);
                    info.Msg = "Another process which was updating the data in cache was not closed gracefully. Please try again.";
                    context.SaveChanges();
                }
            }

            // Valid and any other state leave the switch and return normally.
            switch (cc.State)
            {
                case (int)CacheCatalogState.InitAborted:
                    // Uses the message of the first Info row when there is one.
                    throw new Exception("An error occured while waiting for data: " + (cc.Infoes.Count == 0 ? string.Empty : cc.Infoes.First().Msg));

                case (int)CacheCatalogState.PendingForCleanup:
                    throw new Exception("data has expired.");

                case (int)CacheCatalogState.PendingForDelete:
                    throw new Exception("data was deleted.");
            }
        }

        /// <summary>
        /// Returns the entry's first Info row, creating and saving one when none exists yet.
        /// </summary>
        private Info GetOrCreateInfo(ZalviRoWebServicesEntities context, CacheCatalog cc)
        {
            if (cc.Infoes.Count < 1)
            {
                Info info = new Info() { CacheCatalog_ID = cc.ID };
                cc.Infoes.Add(info);
                context.SaveChanges();
            }
            return cc.Infoes.First();
        }

        /// <summary>
        /// Builds the delimited prefix for a cache table: the staging database plus the user's
        /// schema for User, or $GLOBAL$ for Global. Both parts pass through AddDelimiter and are
        /// joined with a dot.
        /// </summary>
        private string GetPrefixForTargetTable(IDbConnectionProvider dbConnectionProvider,IOrmCacheHelper cacheHelper,Scope scope)
        {
            string schema;
            switch (scope)
            {
                case Scope.User:
                    // Gets or creates a schema named after the process user name; a null result is
                    // handled below.
                    schema = dbConnectionProvider.GetOrCreateUserSchema(GetUserName(cacheHelper), string.Empty, "ZalviRo.TabularData.OrmCache.Cache.GetPrefixForTargetTable");
                    break;
                case Scope.Global:
                    schema = GlobalSchema;
                    break;
                default:
                    // UserOrGlobal also ends here, so callers must resolve it to User or Global
                    // first.
                    throw new NotImplementedException("The [" + cacheHelper.Scope.ToString() + "] is not currently implemented.");
            }
            // A database without schemas (SQLite) gives no user schema: the database alone.
            string tablePath = schema == null ? dbConnectionProvider.GetStagingDatabase().AddDelimiter() : dbConnectionProvider.GetStagingDatabase().AddDelimiter() + "." + schema.AddDelimiter();
            return tablePath;
        }

        /// <summary>
        /// Exports the helper's data reader into a new table under the scope's prefix and returns
        /// the table's full path. Any synonym is dropped before the export and recreated on the new
        /// table afterwards, and OnDataExported is raised when it has subscribers. The elapsed time
        /// is logged even when the export fails.
        /// </summary>
        private string StoreEntityData(string targetTableWithoutPrefix, IDbConnectionProvider dbConnectionProvider, IOrmCacheHelper cacheHelper, Scope scope, IIndexesDefinition indexes,string synonym)
        {
            ILog log = OrmCacheLog;
            // TickCount is in milliseconds, so a difference of 4500 is logged as 4.5 seconds.
            int fut = System.Environment.TickCount;

            try
            {
                if (log != null)
                    log.Info("Exporting from [" + cacheHelper.SourcePath + "] to [" + targetTableWithoutPrefix + "].");

                IDbConnection connection = dbConnectionProvider.GetConnection("store data in " + targetTableWithoutPrefix);
                // The synonym is dropped before the export starts.
                if (!string.IsNullOrEmpty(synonym))
                    connection.DropSynonym(synonym, true);

                string targetTableWithPrefix = null;
                using (IDataReader entityData = cacheHelper.GetDataReader())
                {
                    string sourceObjectComment = null;
                    // The source comment is available only when the reader implements
                    // IDataReaderExtensions, and is copied to the synonym later.
                    IDataReaderExtensions edroExt = entityData as IDataReaderExtensions;
                    if (edroExt != null)
                        sourceObjectComment = edroExt.SourceObjectComment;

                    Infrastructure.Export.ExportIDataReaderSetToSqlServer export = new Infrastructure.Export.ExportIDataReaderSetToSqlServer(connection, indexes, OrmCacheLog);
                    DataReaderSet set = new DataReaderSet();
                    // The export throws instead of overwriting when a table with the generated
                    // name already exists.
                    ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options options = ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options.ThrowIfTargetAlreadyExist;
                    // Wraps the helper's reader, and TableName tells the exporter which table to
                    // write to.
                    IReusableDataReader reader = new ZalviRo.Data.Reader.Reusable.DataReader("obberex", entityData);
                    reader.TableName = targetTableWithoutPrefix;
                    set.Readers["titi"] = reader;
                    // Here the value is the database-and-schema prefix, which is passed to the
                    // exporter as its schema argument.
                    string schema = GetPrefixForTargetTable(dbConnectionProvider, cacheHelper, scope);
                    targetTableWithPrefix = schema + "." + targetTableWithoutPrefix.AddDelimiter();

                    export.Export(set, false, schema, options);

                    if (!string.IsNullOrEmpty(synonym))
                    {
                        connection.CreateSynonym(synonym, targetTableWithPrefix);
                        if (sourceObjectComment != null)
                            connection.SetObjectExtendedProperty("Synonym", synonym, sourceObjectComment, "MS_Description");
                    }

                    // The row count comes from the exporter's last bulk copy.
                    if (OnDataExported != null)
                    {
                        DataExportedEventArgs args = new DataExportedEventArgs();
                        args.NumberOfExportedRows = export.SqlExporter.LastTotalRowsCopied;
                        args.SqlServerName = dbConnectionProvider.GetSqlServerServerName();
                        args.TargetTable = targetTableWithPrefix;
                        args.Synonym = synonym;
                        args.Indexes = indexes;
                        OnDataExported(this, args);
                    }
                }
                return targetTableWithPrefix;
            }
            finally
            {
                double elapsedTime = (System.Environment.TickCount - fut) / 1000.0;
                if (log != null)
                    log.InfoFormat("Export finished in {0} seconds (from [" + cacheHelper.SourcePath + "] to [" + targetTableWithoutPrefix + "]).", elapsedTime);
            }
        }

        /// <summary>
        /// Builds the table for a newly created entry. It names the table, optionally records its
        /// path, exports the data, creates the remaining indexes, then stamps CreationTimeUTC and
        /// marks the entry Valid, so the TTL counts from the end of the export. On failure it marks
        /// the entry InitAborted, stores the message, tries to drop a recorded partial table and
        /// rethrows. The finally block saves whichever state was reached.
        /// </summary>
        private void ExportData(ZalviRoWebServicesEntities context, CacheCatalog cc, IOrmCacheHelper cacheHelper, Scope scope, IIndexesDefinition indexes,string synonym)
        {
            ILog log = OrmCacheLog;
            using (IDbConnectionProvider dbConnectionProvider = CreateDbConnectionProvider())
            {
                Info info = null;
                string targetTablePath = null;
                try
                {
                    info = GetOrCreateInfo(context, cc);
                    if (StoreDebugInfo)
                        info.Debug = cacheHelper.ToString(GetUserName(cacheHelper));

                    // Name layout: TDC_, the key as hex without dashes, the UTC time as
                    // yyyy_MM_dd_HH_mm_ss_fff, then the thread id. This is the layout that
                    // CheckNameIsACacheDataTableName matches: each ? stands for one character, so
                    // the hex key must be exactly as long as the first run of ?.
                    string tableName = TableResourceStartId + BitConverter.ToString(cc.Key).Replace("-", string.Empty) + "_" + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss_fff") + "_" + AppDomain.GetCurrentThreadId().ToString();

                    int ebt = System.Environment.TickCount;
                    try
                    {
                        if (StoreDataTablePathImmediately)
                        {
                            // Recording the path before exporting lets the catch block drop a
                            // partly built table and keeps the path on the entry if that drop
                            // fails.
                            targetTablePath = GetPrefixForTargetTable(dbConnectionProvider, cacheHelper, scope) + "." + tableName.AddDelimiter();
                            cc.Data = targetTablePath;
                            context.SaveChanges();
                        }

                        // From here on, tableName holds the full prefixed path returned by
                        // StoreEntityData.
                        tableName = StoreEntityData(tableName, dbConnectionProvider, cacheHelper, scope,indexes,synonym);

                        cc.Data = tableName;
                        if (indexes != null)
                        {
                            IDbConnection connection = dbConnectionProvider.GetConnection("Create Indexes");
                            using (IDbCommand command = connection.CreateCommand())
                            {
                                // A timeout of 0 lets index creation run without a command time
                                // limit.
                                command.CommandTimeout = 0;
                                int nxh = System.Environment.TickCount;
                                try
                                {
                                    foreach (IIndexDefinition index in indexes.Indexes)
                                    {
                                        // Indexes with CreateBeforePopulate are skipped here; the
                                        // same definitions were handed to the exporter along with
                                        // the data.
                                        if (!index.CreateBeforePopulate)
                                        {
                                            command.CommandText = index.ToSql(tableName);
                                            command.ExecuteNonQuery();
                                        }
                                    }
                                }
                                finally
                                {
                                    double elapsedTime = (System.Environment.TickCount - nxh) / 1000.0;
                                    if (log != null)
                                        log.InfoFormat("Indexes creation finished in {0} seconds", elapsedTime);
                                }
                            }
                        }
                    }
                    finally
                    {
                        double elapsedTime = (System.Environment.TickCount - ebt) / 1000.0;
                        if (log != null)
                            log.InfoFormat("Export + Indexes creation finished in {0} seconds", elapsedTime);
                    }
                    // The timestamp is reset, so expiry is measured from completion rather than
                    // from entry creation.
                    cc.CreationTimeUTC = DateTime.UtcNow;
                    cc.State = (int)CacheCatalogState.Valid;
                }
                catch (Exception ex)
                {
                    cc.State = (int)CacheCatalogState.InitAborted;
                    if (info != null)
                        info.Msg = ExceptionBase.GetMessage(ex, 3);
                    // Set only when StoreDataTablePathImmediately was on; otherwise no drop is
                    // attempted.
                    if (targetTablePath != null)
                    {
                        try
                        {
                            DropTable(context, targetTablePath, true);
                            cc.Data = null;
                        }
                        catch (Exception)
                        {
                            // Keeping the path lets a later cleanup, which selects InitAborted
                            // entries, try the drop again.
                            cc.Data = targetTablePath;
                        }
                    }
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike, so both Valid and InitAborted states are
                    // persisted.
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Wraps the entry's table in an OrmCacheDbDataReader that receives the reference. When no
        /// reference was passed and counting is enabled, one is added here. If building the reader
        /// throws, the reference is released.
        /// </summary>
        private DbDataReader CreateDbDataReader(ZalviRoWebServicesEntities context, CacheCatalog cc, AddRemoveReference reference)
        {
            if (reference == null && !this.Config.DisableReferenceCount)
                reference = AddRemoveReference.AddReference(this, context, cc);
            try
            {
                IDbConnectionProvider dbConnectionProvider = this.CreateDbConnectionProvider();
                DbDataReader reader = new OrmCacheDbDataReader(dbConnectionProvider, cc.Data, reference);
                return reader;
            }
            catch (Exception)
            {
                if (reference != null) reference.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Ignores cacheHelper and returns the user name of the current process.
        /// </summary>
        private static string GetUserName(IOrmCacheHelper cacheHelper)
        {
            return System.Environment.UserName;
        }

        /// <summary>
        /// Works out the keys for the helper's scope. For UserOrGlobal, mainKey is the user key and
        /// globalKey is the global identifier. For any other scope, mainKey is built from the user
        /// name with a null scope and globalKey is null. keyForNR_LOCK is always the global
        /// identifier.
        /// </summary>
        private static byte[] CalcKeys(IOrmCacheHelper cacheHelper, out byte[] globalKey, out byte[] keyForNR_LOCK)
        {
            string userName = GetUserName(cacheHelper);
            // Built without a user, so every user looking up the same data locks on the same
            // resource.
            keyForNR_LOCK = cacheHelper.GetUniqueIdentifier(null, Scope.Global);

            byte[] mainKey;
            switch (cacheHelper.Scope)
            {
                case Scope.UserOrGlobal:
                    mainKey = cacheHelper.GetUniqueIdentifier(userName, Scope.User);
                    globalKey = keyForNR_LOCK;
                    break;
                default:
                    mainKey = cacheHelper.GetUniqueIdentifier(userName, null);
                    globalKey = null;
                    break;
            }
            return mainKey;
        }

        /// <summary>
        /// Marks Valid entries older than TTL plus grace, InitAborted entries and already pending
        /// entries as PendingForCleanup, then returns every pending entry with no Reference row or
        /// a first Reference count of zero or less. For example, with a TTL of 60 and a grace of 1,
        /// an entry created at 10:00 qualifies from 11:01. InitInProgress entries are never
        /// selected.
        /// </summary>
        private IList<CacheCatalog> GetOldEntriesToDelete(ZalviRoWebServicesEntities context, int gracePeriodInMinutes)
        {
            List<CacheCatalog> candidatesForDeletion = context.CacheCatalogs.Where(
                    data => (DbFunctions.AddMinutes(data.CreationTimeUTC, data.TTLInMinutes + gracePeriodInMinutes) <= DateTime.UtcNow && data.State == (int)CacheCatalogState.Valid) ||
                    data.State == (int)CacheCatalogState.InitAborted ||
                    data.State == (int)CacheCatalogState.PendingForCleanup
                    ).ToList();

            foreach (CacheCatalog entry in candidatesForDeletion)
                entry.State = (int)CacheCatalogState.PendingForCleanup;

            context.SaveChanges();
            // Re-queries across the whole table, so entries marked earlier by other callers are
            // included too.
            candidatesForDeletion = context.CacheCatalogs.Where(
                data => (data.State == (int)CacheCatalogState.PendingForCleanup)).ToList();

            // This filter runs in memory and reads each entry's References.
            candidatesForDeletion = candidatesForDeletion.Where(
                data => data.References.Count <= 0 || !(data.References.First().ReferenceCount > 0)).ToList();

            return candidatesForDeletion;
        }

        /// <summary>
        /// Issues a DROP TABLE for the path. With the check on, the last path segment must match
        /// the generated-name pattern, otherwise an OrmCacheException is thrown before any SQL
        /// runs.
        /// </summary>
        private void DropTable(ZalviRoWebServicesEntities context, string tablePath, bool checkItsATDCTable = true)
        {
            if (checkItsATDCTable)
                CheckPathIsACacheDataTablePath(tablePath);
            string sql = "drop table " + tablePath;
            context.Database.ExecuteSqlCommand(sql);
        }

        /// <summary>
        /// Tries to drop each entry's table and marks the entry PendingForDelete on success or when
        /// Data is blank. After error 3701, the entry is marked only when the object no longer
        /// exists. Other SqlExceptions leave the state unchanged, and non-SQL exceptions propagate.
        /// The return value is every PendingForDelete row in the catalog, not only the entries
        /// passed in.
        /// </summary>
        private IList<CacheCatalog> DropOldTables(ZalviRoWebServicesEntities context, IList<CacheCatalog> entries)
        {
            foreach (CacheCatalog entry in entries)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(entry.Data))
                        DropTable(context, entry.Data);
                    entry.State = (int)CacheCatalogState.PendingForDelete;
                }
                catch (SqlException sqlEx)
                {
                    // 3701 = Cannot drop the table '%.*ls', because it does not exist or you do not have permission.
                    if (3701 == sqlEx.Number)
                    {
                        // Looks up an object ID for the path; no value means the table is already
                        // gone, so the entry can be deleted.
                        int? idOfTheTable = context.GetObjectID2(entry.Data).First();
                        if (!idOfTheTable.HasValue)
                            entry.State = (int)CacheCatalogState.PendingForDelete;
                    }
                }
            }
            context.SaveChanges();
            IList<CacheCatalog> dropped = context.CacheCatalogs.Where(
                data => (data.State == (int)CacheCatalogState.PendingForDelete)).ToList();
            return dropped;
        }

        /// <summary>
        /// Runs CleanupKey and swallows every exception except an OrmCacheException of type
        /// InvalidDataCacheTableName, which propagates so that a non-generated table name stops the
        /// calling operation.
        /// </summary>
        private void TryCleanupKey(ZalviRoWebServicesEntities context, byte[] key, int gracePeriodInMinutes)
        {
            try
            {
                CleanupKey(context, key, gracePeriodInMinutes);
            }
            catch (OrmCacheException occEx)
            {
                if (OrmCacheExceptionType.InvalidDataCacheTableName == occEx.Type)
                    throw;
            }
#pragma warning disable RECS0022 // "A catch clause that catches 'System.Exception' and has an empty body"
            catch (Exception) { }
#pragma warning restore RECS0022 // "A catch clause that catches 'System.Exception' and has an empty body"
        }

        /// <summary>
        /// For one key, marks expired Valid entries as PendingForCleanup, keeps those whose first
        /// Reference count is not above zero, drops their tables and removes the rows that
        /// DropOldTables returns. Those rows can include PendingForDelete entries of other keys.
        /// </summary>
        private void CleanupKey(ZalviRoWebServicesEntities context, byte[] key, int gracePeriodInMinutes)
        {
            List<CacheCatalog> candidatesForDeletion = context.CacheCatalogs.Where(
                    data => (data.Key == key) &&
                            (
                                (data.State == (int)CacheCatalogState.Valid && DbFunctions.AddMinutes(data.CreationTimeUTC, data.TTLInMinutes) <= DateTime.UtcNow) ||
                                data.State == (int)CacheCatalogState.PendingForCleanup
                            )
                    ).ToList();

            foreach (CacheCatalog entry in candidatesForDeletion)
                entry.State = (int)CacheCatalogState.PendingForCleanup;

            context.SaveChanges();

            // Filters the in-memory list from this call rather than re-querying, so only this
            // key's entries are dropped here.
            candidatesForDeletion = candidatesForDeletion.Where(
                data => data.References.Count <= 0 || !(data.References.First().ReferenceCount > 0)).ToList();
            IList<CacheCatalog> dropped = DropOldTables(context, candidatesForDeletion);
            foreach (CacheCatalog entry in dropped)
                context.CacheCatalogs.Remove(entry);
            context.SaveChanges();
        }

        /// <summary>
        /// Matches the generated-name layout using * and ? as wildcards, and throws by default on a
        /// mismatch.
        /// </summary>
        private static bool CheckNameIsACacheDataTableName(string identifier, bool throwWhenCheckFails = true)
        {
            bool result = identifier.Like("TDC_????????????????????????????????????????_????_??_??_??_??_??_???_*", '*', '?');
            if (!result)
                if (throwWhenCheckFails)
                    OrmCacheException.Throw("The [" + identifier + "] is an unexpected name for a data table.", OrmCacheExceptionType.InvalidDataCacheTableName);
            return result;
        }

        /// <summary>
        /// Splits the path on dots, honouring double-quote quoting, strips quote and bracket
        /// delimiters, and checks only the last identifier. For example, a delimited
        /// database.schema.TDC_… path is reduced to its TDC_… part.
        /// </summary>
        private static bool CheckPathIsACacheDataTablePath(string path, bool throwWhenCheckFails = true)
        {
            string[] splitted = path.SplitPath('.', '"');
            string[] identifiers = ZalviRo.Data.Helper.RemoveDelimiter(splitted);
            identifiers = ZalviRo.Data.Helper.RemoveDelimiter(identifiers, new[] { '[', ']' });

            string name = identifiers[identifiers.Length - 1];
            return CheckNameIsACacheDataTableName(name, throwWhenCheckFails);
        }

        #region Config, Log and SQLConnection
        /// <summary>
        /// Loads the configuration section from the exe or the executing assembly on first access
        /// when none was set. The load is not locked.
        /// </summary>
        public OrmCacheConfig Config
        {
            get
            {
                if (_config == null)
                {
                    _config = ZalviRo.Core.Configuration.CustomConfigSection<OrmCacheConfig>.OpenExeOrExecutingAssembly(Assembly.GetExecutingAssembly(), false);
                }
                return _config;
            }
            private set
            {
                _config = value;
            }
        }

        /// <summary>
        /// Shared by all instances; every log write in this class checks it for null first.
        /// </summary>
        internal static ILog OrmCacheLog
        {
            get
            {
                lock (_lockObj)
                {
                    return _ormCacheLog;
                }
            }
            set
            {
                lock (_lockObj)
                {
                    _ormCacheLog = value;
                }
            }
        }

        /// <summary>
        /// Configures log4net from the configured file only when allowed or forced and no loggers
        /// exist yet. It then creates this class's logger if there is none, even when configuration
        /// was skipped.
        /// </summary>
        public static void InitializeLog4Net(OrmCacheConfig config, bool initializeEvenIfConfigSaysNo = false)
        {
            lock (_lockObj)
            {
                if (config.TryInitLog4Net || initializeEvenIfConfigSaysNo)
                {
                    string configFilePath = config.ConfigFilePath;
                    FileInfo log4NetConfigFile = new FileInfo(configFilePath);
                    if (LogManager.GetCurrentLoggers().Length == 0)
                        XmlConfigurator.Configure(log4NetConfigFile);
                }
                if (_ormCacheLog == null)
                    _ormCacheLog = LogManager.GetLogger(typeof(Cache));
            }
        }

        /// <summary>
        /// A value set here stops DetectAzureConnection from probing.
        /// </summary>
        internal bool? SqlAzureConnection
        {
            get { return _sqlAzureConnection; }
            set { _sqlAzureConnection = value; }
        }

        /// <summary>
        /// Detects the Azure edition once per instance under the static lock, opening the context's
        /// connection when needed. Connections that are not SqlConnection count as not Azure.
        /// </summary>
        private void DetectAzureConnection(ZalviRoWebServicesEntities context)
        {
            lock (_lockObj)
            {
                if (!_sqlAzureConnection.HasValue)
                {
                    DbConnection connection = context.Database.Connection;
                    if (connection.State != ConnectionState.Open)
                        connection.Open();

                    // Azure is a SQL Server edition; another database (SQLite) is not.
                    if (!(connection is SqlConnection))
                        _sqlAzureConnection = false;
                    else
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandTimeout = 0;
                        _sqlAzureConnection = command.IsSqlAzure();
                    }
                }
            }
        }

        /// <summary>
        /// CreationTimeUTC is set from the local clock, while DateTime.UtcNow inside the Entity
        /// Framework queries is evaluated by the database. A skew between the two clocks therefore
        /// shifts expiry. For example, a database time of 12:00:00 and a local time of 12:00:45
        /// differ by 45 s, which is over 30, so this throws.
        /// </summary>
        private static void CheckTimesAreSynchronized(ZalviRoWebServicesEntities context)
        {
            DateTime sqlTime = context.GetCurrentTimeUTC().First().Value;
            DateTime localTime = DateTime.UtcNow;
            TimeSpan span = localTime - sqlTime;
            double diff = Math.Abs(span.TotalSeconds);
            if (diff > 30.0f)
                throw new Exception("Date/Time on the SQL Server machine and the client machine are too different (possible time synchronization issue on at least one machine).");
        }

        /// <summary>
        /// Opens its own context, which runs the same check once more during GetContext, and
        /// disposes it afterwards.
        /// </summary>
        public void CheckTimesAreSynchronized()
        {
            using (ZalviRoWebServicesEntities context = GetContext(true))
            {
                CheckTimesAreSynchronized(context);
            }
        }
        #endregion

        /// <summary>
        /// Creates the Entity Framework context, with Windows impersonation settings when a Windows
        /// user is configured. It routes SQL logging to the cache log, optionally checks clock skew
        /// and detects Azure. The impersonation parameters are disposed before GetContext returns,
        /// whether it succeeds or throws.
        /// </summary>
        public ZalviRoWebServicesEntities GetContext(bool checkTimesAreSynchronized = true)
        {
            ImpersonateUserParameters param = null;
            try
            {
                ConnectionSettings _connectionSettings = this.Config.Connection;

                if (!string.IsNullOrWhiteSpace(_connectionSettings.WindowsUserID))
                {
                    param = new ImpersonateUserParameters();
                    param.Domain = _connectionSettings.WindowsDomain;

                    param.User = _connectionSettings.WindowsUserID;

                    param.SecurePassword = _connectionSettings.GetWindowsPassword();
                }
                // Masks password values before writing to the debug output: "Server=x;Pwd=abc;"
                // becomes "Server=x;Pwd=***;", with the key's original case kept.
                Kernel.OutputDebugString("Config.Connection.EFConnectionString=" + Regex.Replace(this.Config.Connection.EFConnectionString ?? string.Empty, @"(?i)(password|pwd)\s*=\s*[^;""]*", "$1=***"));
                var context = new ZalviRoWebServicesEntities(this.Config.Connection.EFConnectionString, param);
                if (OrmCacheLog != null)
                    context.Database.Log = msg => OrmCacheLog.Debug(System.Environment.NewLine + msg);
                if (checkTimesAreSynchronized)
                    CheckTimesAreSynchronized(context);
                DetectAzureConnection(context);
                return context;
            }
            finally
            {
                if (param != null)
                    param.Dispose();
            }
        }

        /// <summary>
        /// Returns a new provider on every call, built from the configured server, catalog and
        /// credentials. ExportData disposes its provider, while other callers pass theirs to
        /// LockUnlock or to the reader.
        /// </summary>
        public IDbConnectionProvider CreateDbConnectionProvider()
        {
            return new Infrastructure.DbConnectionProvider(
                this.Config.Connection.ServerName,
                this.Config.Connection.Catalog,
                this.Config.Connection.UserID,
                this.Config.Connection.GetPassword()
                );
        }

        /// <summary>
        /// One backoff step: when the poll count exceeds Count, the sleep becomes at least
        /// TickCount milliseconds.
        /// </summary>
        private struct Delay
        {
            public int Count { get; set; }
            public int TickCount { get; set; }
        }
    }
}
