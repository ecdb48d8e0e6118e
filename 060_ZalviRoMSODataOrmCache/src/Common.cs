/*
 * Static helpers shared by the cache: they hold the process-wide connection string and connection
 * settings, create contexts that may impersonate a Windows user, get or create Machine, NameSpace
 * and Entity rows, and throw not-found errors. The static fields are set through
 * SetConnectionString or SetConnectionSettings and read by every later GetContext call. Each
 * get-or-create queries first, then adds and saves. If the save fails with a SQL Server duplicate
 * key, the added object is detached and the row is read once more without creating, which covers
 * another process inserting the same row first.
 */
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using ZalviRo.Core;
using ZalviRo.Core.Security;
using ZalviRo.Core.Security.Principal;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.OData.Server.Configuration;

namespace ZalviRo.MS.OData.OrmCache
{
    public static class Common
    {        
        public static string ConnectionString
        {
            get
            {
                return _connectionString;
            }
        }

        private static string BuildConnectionString(string serverName, string catalog)
        {
            // Only the two placeholder fragments are replaced and the rest of the template stays.
            // For example, serverName "DB1" and catalog "Cache" yield "data source=DB1;initial
            // catalog=Cache;...".
            return @"metadata=res://*/CnDOData.csdl|res://*/CnDOData.ssdl|res://*/CnDOData.msl;provider=System.Data.SqlClient;provider connection string=""data source=.\SQLExpress;initial catalog=CnDOData;integrated security=True;MultipleActiveResultSets=True;App=EntityFramework""".Replace(@"data source=.\SQLExpress", "data source=" + serverName).Replace(@"catalog=CnDOData", "catalog="+catalog);
        }

        public static void SetConnectionString(string serverName, string catalog)
        {
            // Replaces any string set earlier; contexts created before this keep the string they
            // were built with.
            Common._connectionString = BuildConnectionString(serverName, catalog);
        }
        public static void SetConnectionString(string connectionString)
        {
            Common._connectionString = connectionString;
        }

        internal static ConnectionSettings _connectionSettings = null;
        /// <summary>
        /// With updateEFConnectionString set, the call also rebuilds the connection string and
        /// discards the resolved server and catalog; otherwise only the settings read by GetContext
        /// for impersonation are stored.
        /// </summary>
        public static void SetConnectionSettings(ConnectionSettings connectionSettings, bool updateEFConnectionString = false)
        {
            if (updateEFConnectionString)    
            {
                string serverName;
                string catalog;
                SetConnectionSettings(connectionSettings, out serverName, out catalog);
                return;
            }

            _connectionSettings = connectionSettings;
        }
        public static void SetConnectionSettings(ConnectionSettings connectionSettings, out string serverName, out string catalog)
        {
            // The settings are stored first, so impersonation settings take effect even if the
            // server lookup below throws.
            _connectionSettings = connectionSettings;

            string ddiDsn = connectionSettings.DdiDsn;
            if (string.IsNullOrWhiteSpace(ddiDsn))
            {
                ddiDsn = "Local SQL Server";        // Default DDI name for SQL Server databases on this machine.
            }
            // The server name comes from the DDI configuration for that name. The connection
            // string below is built from the server name alone, and the defaulted catalog reaches
            // only the caller, through the out parameter.
            serverName = ConnectionSettings.GetSqlServerServerFromDdiConfig(ddiDsn);

            catalog = connectionSettings.Catalog;
            if (string.IsNullOrWhiteSpace(catalog))
            {
                catalog = "CnDOData";                      // Default catalog for OData Caching.
            }

            SetConnectionString(connectionSettings.BuildEFConnectionStringFromServerName(serverName));
        }

        /// <summary>
        /// GetContext uses this value until one of the Set methods replaces it.
        /// </summary>
        internal static string _connectionString = @".\SQLExpress";
        /// <summary>
        /// Get an context instance.
        /// </summary>
        /// <returns></returns>
        public static CnDODataEntities GetContext()
        {
            // Impersonation parameters are built only when settings exist and name a Windows user;
            // otherwise the context runs under the current identity.
            ImpersonateUserParameters impersonateUserParameters = null;

            try
            {
                if (_connectionSettings != null && !string.IsNullOrWhiteSpace(_connectionSettings.WindowsUserID))
                {
                    impersonateUserParameters = new ImpersonateUserParameters();
                    impersonateUserParameters.Domain = _connectionSettings.WindowsDomain;
                    impersonateUserParameters.User = _connectionSettings.WindowsUserID;
                    impersonateUserParameters.SecurePassword = _connectionSettings.GetWindowsPassword();
                }

                // The caller owns the returned context and must dispose it, which also ends any
                // impersonation.
                return new CnDODataEntitiesCodeFirst(_connectionString, impersonateUserParameters);
            }
            finally
            {
                // The parameters hold the password. They are disposed once the constructor returns
                // or throws, because the constructor has already passed them to ImpersonateEx by
                // then.
                if (impersonateUserParameters != null)
                {
                    impersonateUserParameters.Dispose();
                }
            }
        }


        /// <summary>
        /// True is SQLServer Duplicate Exception was thrown; else, False.
        /// </summary>
        /// <param name="pThis"></param>
        /// <returns></returns>
        public static bool IsSqlServerDuplicateException(this System.Data.Entity.Infrastructure.DbUpdateException pThis)
        {
            // Looks through DbUpdateException, then UpdateException, then SqlException; any other
            // nesting gives false. SQL Server reports a duplicate key in a unique index as 2601
            // and a unique constraint violation as 2627.
            bool result = false;
            var updateException = pThis.InnerException as System.Data.Entity.Core.UpdateException;
            if (updateException != null)
            {
                var sqlException = updateException.InnerException as System.Data.SqlClient.SqlException;
                if (sqlException != null)
                {
                    // One matching error among several is enough.
                    if (sqlException.Errors.OfType<System.Data.SqlClient.SqlError>().Any(se => se.Number == 2601 || se.Number == 2627))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Return the Machine definition
        /// </summary>
        /// <param name="context"></param>
        /// <param name="machineName"></param>
        /// <returns></returns>
        internal static Machine GetMachine(CnDODataEntities context, string machineName, bool autoCreate = true, bool reReadOnInsertDuplicate = true, bool throwIfNotFound = false)
        {
            // First the Machine.
            var machine = context.Machines.Where((data => data.Name == machineName)).FirstOrDefault();
            // With autoCreate false, a missing machine is returned as null.
            if (machine == null)
            {
                if (autoCreate)
                {
                    try
                    {
                        machine = new Machine() { Name = machineName };
                        context.Machines.Add(machine);
                        context.SaveChanges();
                    }
                    catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                    {
                        // Remove detaches the still-Added machine, so the next SaveChanges on this
                        // context does not retry the failed insert.
                        context.Machines.Remove(machine);
                        // The re-read passes autoCreate false, so it cannot recurse again. A
                        // failure that is not a duplicate, or one with reReadOnInsertDuplicate
                        // false, is rethrown.
                        if (ex.IsSqlServerDuplicateException() &&
                            reReadOnInsertDuplicate)
                        {
                            // Machine could have been inserted by someone else, retry...
                            return GetMachine(context, machineName, false, true);
                        }
                        throw;
                    }
                }
            }
            return machine;
        }

        internal static NameSpace GetNameSpace(CnDODataEntities context, string nsName, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            // Namespaces are scoped to the machine running this code, and its Machine row is
            // created if missing even when autoCreate is false.
            int machineID = GetMachine(context, System.Environment.MachineName).ID;

            // Next the NameSpace.
            var ns = context.NameSpaces.Where((data => data.Machine_ID == machineID && data.Name == nsName)).FirstOrDefault();
            if (ns == null && autoCreate)
            {
                try
                {
                    ns = new NameSpace() { Machine_ID = machineID, Name = nsName };
                    context.NameSpaces.Add(ns);
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    context.NameSpaces.Remove(ns);
                    if (ex.IsSqlServerDuplicateException() &&
                        reReadOnInsertDuplicate)
                    {
                        // NameSpace could have been inserted by someone else, retry...
                        return GetNameSpace(context, nsName, false, true);
                    }
                    throw;
                }
            }
            return ns;
        }

        /// <summary>
        /// Entities are found by namespace ID and name; a new one gets the current UTC time as
        /// CreationTimeUTC.
        /// </summary>
        internal static Entity GetEntity(CnDODataEntities context, int nsId, string entityName, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            // Finally the Entity.
            var entity = context.Entities.Where((data => data.NameSpace_ID == nsId && data.Name == entityName)).FirstOrDefault();
            if (entity == null && autoCreate)
            {
                try
                {
                    entity = new Entity() { NameSpace_ID = nsId, Name = entityName, CreationTimeUTC = DateTime.UtcNow };
                    context.Entities.Add(entity);
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    context.Entities.Remove(entity);
                    if (ex.IsSqlServerDuplicateException() &&
                        reReadOnInsertDuplicate)
                    {
                        // Entity could have been inserted by someone else, retry...
                        return GetEntity(context, nsId, entityName, false, true);
                    }
                    throw;
                }
            }
            return entity;
        }

        /// <summary>
        /// Helper method to get Entity instance.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="nsName"></param>
        /// <param name="entityName"></param>
        /// <returns></returns>
        internal static Entity GetEntity(CnDODataEntities context, string nsName, string entityName, bool autoCreate = true)
        {
            // A missing namespace returns null before any Entity lookup.
            var ns = GetNameSpace(context, nsName, autoCreate, true);
            if (ns == null)
                return null;

            // Reuses autoCreate for the entity and always allows one duplicate re-read.
            return GetEntity(context, ns.ID, entityName, autoCreate, true);
        }

        /// <summary>
        /// For a value type T this check never fires; a null reference throws MetadataException
        /// with the given category.
        /// </summary>
        internal static void ThrowEntityNotFoundIfNull<T>(T entity, object[] values)
        {
            if (entity == null)
            {
                ThrowEntityNotFound<T>(values, MetadataExceptionEnum.CachedEntityNotAvailable);
            }
        }
        internal static void ThrowEntityNotFound<T>(object[] values, MetadataExceptionEnum metadataExceptionType = MetadataExceptionEnum.CachedEntityNotAvailable)
        {
            string methodName = null;
            // Frame 1 is the direct caller. When this is reached through
            // ThrowEntityNotFoundIfNull, the name shown is ThrowEntityNotFoundIfNull, not the
            // method that called it.
            var caller = new StackFrame(1);     // Caller is of interest, not us.
            if (caller !=  null)
            {
                MethodBase method = caller.GetMethod();
                if (null != method)
                {
                    methodName = method.Name;
                }
            }

            var entityType = typeof(T).FullName;
            var result = new StringBuilder();
            if (methodName != null)
            {
                result.Append("[" + methodName + "]");
            }
            result.Append("Entity of type [");
            result.Append(entityType);
            result.Append("] not found. ");
            // For example: "[GetUser]Entity of type [ZalviRo.MS.OData.OrmCache.User] not found. "
            // followed by each value's ToString, separated by commas.
            string valueString = string.Join(", ", values);
            result.Append(valueString);
            throw new ZalviRo.MS.OData.Metadata.MetadataException(result.ToString(), metadataExceptionType);
        }

        internal static void ThrowEntityNotFound(string nsName, string entityName, MetadataExceptionEnum metadataExceptionType = MetadataExceptionEnum.CachedEntityNotAvailable)
        {
            throw new ZalviRo.MS.OData.Metadata.MetadataException("Entity [" + entityName + "] in namespace [" + nsName + "] is not available.", metadataExceptionType);
        }

        internal static void ThrowUserEntityNotFound(string user, string nsName, string entityName)
        {
            // Throws a plain System.Exception, not MetadataException, so handlers for
            // MetadataException do not catch it.
            throw new Exception("Entity [" + entityName + "] in namespace [" + nsName + "] is not available for user [" + user + "].");
        }
    }
}
