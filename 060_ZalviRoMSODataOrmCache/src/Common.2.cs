/*
 * Static helpers for the ORM cache. Shared static fields hold the current EF connection string and
 * connection settings; the SetConnection* methods write them and GetContext reads them to open a
 * context, impersonating when the settings name a Windows user. Find-or-create helpers look up
 * machine, namespace and entity rows, insert missing ones, and recover from insert races through
 * IsSqlServerDuplicateException. Namespaces are keyed by the local machine, and entities by
 * namespace. The Throw* helpers build not-found messages.
 */
using System;
using System.Linq;
using System.Text;

using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core;
using System.Data.SqlClient;

using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Security.Permissions;


using System.Data.Entity.Core.Metadata.Edm;

using ZalviRo.Core.Security.Principal;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.OData.Server.Configuration;
using MetadataException = ZalviRo.MS.OData.Metadata.MetadataException;

namespace ZalviRo.MS.OData.OrmCache
{
    public static class Common
    {
        /// <summary>
        /// Shared by every caller and read by GetContext at call time, so it must be set before
        /// contexts are opened; until a SetConnectionString overload runs it holds only a server
        /// name.
        /// </summary>
        internal static string _connectionString = @".\SQLExpress";
        /// <summary>
        /// While null, GetContext opens contexts without impersonation.
        /// </summary>
        internal static ConnectionSettings _connectionSettings = null;

        public static string ConnectionString { get { return _connectionString; } }

        /// <summary>
        /// Fills a fixed EF template by text replacement. The second search matches the tail of
        /// "initial catalog=CnDOData". For server "DB01" and catalog "Sales", the provider part
        /// becomes "data source=DB01;initial catalog=Sales;integrated security=True;...".
        /// </summary>
        private static string BuildConnectionString(string serverName, string catalog)
        {
            string replaceServerWith = @"data source=.\SQLExpress";
            string replaceCatalogWith = @"catalog=CnDOData";
            string fixedConnectString = "metadata=res://*/CnDOData.csdl|res://*/CnDOData.ssdl|res://*/CnDOData.msl;provider=System.Data.SqlClient;provider connection string=\"data source=.\\SQLExpress;initial catalog=CnDOData;integrated security=True;MultipleActiveResultSets=True;App=EntityFramework\"".Replace(replaceServerWith, @"data source=" + serverName).Replace(replaceCatalogWith, "catalog=" + catalog);
            return fixedConnectString;
        }

        /// <summary>
        /// Only contexts opened after this call use the new string; contexts already open keep
        /// theirs.
        /// </summary>
        public static void SetConnectionString(string serverName, string catalog)
        {
            _connectionString = BuildConnectionString(serverName, catalog);
        }

        /// <summary>
        /// Stored as given, with no validation.
        /// </summary>
        public static void SetConnectionString(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// With the flag false, only the settings are stored and the connection string is kept.
        /// With the flag true, the overload below stores the settings and rebuilds the connection
        /// string, and the server and catalog outputs are discarded.
        /// </summary>
        public static void SetConnectionSettings(ConnectionSettings connectionSettings, bool updateEFConnectionString = false)
        {
            if(updateEFConnectionString == true)
            {
                string serverName;
                string catalog;
                SetConnectionSettings(connectionSettings, out serverName, out catalog);
                return;
            }

            _connectionSettings = connectionSettings;
        }

        /// <summary>
        /// Stores the settings, resolves the SQL Server name from the DDI configuration, and
        /// replaces the shared connection string with the one the settings build from that server.
        /// The catalog result is only handed back to the caller, not passed in here.
        /// </summary>
        public static void SetConnectionSettings(ConnectionSettings connectionSettings, out string serverName, out string catalog)
        {
            _connectionSettings = connectionSettings;

            string ddiDsnName = connectionSettings.DdiDsn;
            // A blank DSN name falls back to the default DSN.
            if(string.IsNullOrWhiteSpace(ddiDsnName))
            {
                ddiDsnName = "Local SQL Server";
            }
            serverName = Helper.GetSqlServerServerFromDdiConfig(ddiDsnName);

            catalog = connectionSettings.Catalog;
            // A blank catalog falls back to the default catalog.
            if(string.IsNullOrWhiteSpace(catalog))
            {
                catalog = "CnDOData";
            }

            var connectionString = connectionSettings.BuildEFConnectionStringFromServerName(serverName);
            SetConnectionString(connectionString);
        }

        /// <summary>
        /// Builds a new context on the current connection string on each call. The caller owns it
        /// and must dispose it, which also disposes any impersonated user the context holds.
        /// </summary>
        public static CnDODataEntities GetContext()
        {
            ImpersonateUserParameters impersonateUserParameters = null;
            try
            {
                // Impersonation is requested only when settings exist and name a Windows user; the
                // domain and password are copied as given.
                if (_connectionSettings != null && ! string.IsNullOrWhiteSpace(_connectionSettings.WindowsUserID))
                {
                    impersonateUserParameters = new ImpersonateUserParameters();
                    impersonateUserParameters.Domain = _connectionSettings.WindowsDomain;
                    impersonateUserParameters.User = _connectionSettings.WindowsUserID;
                    impersonateUserParameters.SecurePassword = _connectionSettings.GetWindowsPassword();
                }

                var context = new CnDODataEntitiesCodeFirst(_connectionString, impersonateUserParameters);
                return context;
            }
            finally
            {
                // The parameters, including the password from GetWindowsPassword, are disposed
                // whether the constructor returns or throws; the context keeps only the
                // impersonated user it obtained.
                if(impersonateUserParameters != null)
                {
                    impersonateUserParameters.Dispose();
                }
            }
        }

        /// <summary>
        /// Walks exactly two levels, DbUpdateException to UpdateException to SqlException, and
        /// returns false for any other nesting or a missing inner exception. It returns true if any
        /// error in that SqlException is a unique-index or primary-key violation.
        /// </summary>
        public static bool IsSqlServerDuplicateException(this DbUpdateException pThis)
        {
            bool dupcliateExceptionException = false;

            var ue = pThis.InnerException as UpdateException;
            if (ue != null)
            {
                var se = ue.InnerException as SqlException;
                if (se != null)
                {
                    // Note that you can have more than 1 error for each SqlException
                    if (se.Errors.OfType<SqlError>().Any(err => err.Number == 2601 /*duplicate unique index*/ || err.Number == 2627 /*duplicate pkey*/))
                    {
                        dupcliateExceptionException = true;
                    }
                }
            }

            return dupcliateExceptionException;
        }

        /// <summary>
        /// Find or create. If an insert loses a race to another writer, the row that writer stored
        /// is read again. Other update failures, and duplicates when reReadOnInsertDuplicate is
        /// false, are thrown. throwIfNotFound is never read.
        /// </summary>
        internal static Machine GetMachine(CnDODataEntities context, string machineName, bool autoCreate = true, bool reReadOnInsertDuplicate = true, bool throwIfNotFound = false)
        { 
            // A LINQ to Entities query, so it runs against the database and sees rows that other
            // writers have committed.
            var machine = context.Machines.Where(data => data.Name == machineName).FirstOrDefault();
            if (machine == null)
            {
                // With autoCreate false, a missing row yields null.
                if (autoCreate == true)
                {
                    try
                    {
                        machine = new Machine() { Name = machineName };
                        context.Machines.Add(machine);
                        context.SaveChanges();
                    }
                    catch(DbUpdateException ex)
                    {
                        // The failed Machine is still tracked as Added. Removing it keeps the next
                        // SaveChanges on this shared context from retrying the same insert.
                        context.Machines.Remove(machine);
                        if (!ex.IsSqlServerDuplicateException())
                        {
                            throw;
                        }
                        if (ex.IsSqlServerDuplicateException())
                        {
                            if(reReadOnInsertDuplicate == true)
                            {
                                // Race example: two processes both miss "HOST1" and insert. The
                                // loser gets error 2601 or 2627, drops its pending row, and
                                // queries again with autoCreate false, which returns the winner's
                                // row, or null if that row has since gone.
                                var machine1 = GetMachine(context, machineName, false, true);
                                return machine1;
                            }
                        }
                        // Reached only for a duplicate when reReadOnInsertDuplicate is false.
                        throw;
                    }
                }
            }

            return machine;
        }

        /// <summary>
        /// Namespaces are scoped to the local machine, so the machine row for
        /// Environment.MachineName is found or created first, even when autoCreate is false for the
        /// namespace.
        /// </summary>
        internal static NameSpace GetNameSpace(CnDODataEntities context, string nsName, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            var machineID = Common.GetMachine(context, Environment.MachineName).ID;

            // Uses the same find, insert and duplicate-recovery steps as GetMachine, keyed by
            // machine ID and name.
            var data = context.NameSpaces.Where(data0 => data0.Machine_ID == machineID && data0.Name == nsName).FirstOrDefault();
            
            if(data == null)
            {
                if (autoCreate == true)
                {
                    try
                    {
                        data = new NameSpace() { Machine_ID = machineID, Name = nsName };
                        context.NameSpaces.Add(data);
                        context.SaveChanges();
                    }
                    catch (DbUpdateException ex)
                    {
                        // Detaches the failed insert so later saves on this context do not retry
                        // it.
                        context.NameSpaces.Remove(data);
                        if (!ex.IsSqlServerDuplicateException())
                        {
                            throw;
                        }
                        if (ex.IsSqlServerDuplicateException())
                        {
                            if (reReadOnInsertDuplicate == true)
                            {
                                var data1 = GetNameSpace(context, nsName, false, true);
                                return data1;
                            }
                        }
                        throw;
                    }
                }
            }

            return data;
        }

        internal static Entity GetEntity(CnDODataEntities context, int nsId, string entityName, bool autoCreate = true, bool reReadOnInsertDuplicate = true)
        {
            // Entities are unique per namespace ID and name; a missing row yields null when
            // autoCreate is false.
            var data = context.Entities.Where(data0 => data0.NameSpace_ID == nsId && data0.Name == entityName).FirstOrDefault();
            
            if(data == null)
            {
                if (autoCreate == true)
                {
                    try
                    {
                        // CreationTimeUTC is stamped only on insert; an existing or re-read row
                        // keeps its stored time.
                        data = new Entity() { NameSpace_ID = nsId, Name = entityName, CreationTimeUTC = DateTime.UtcNow };
                        context.Entities.Add(data);
                        context.SaveChanges();
                    }
                    catch (DbUpdateException ex)
                    {
                        // Detaches the failed insert so later saves on this context do not retry
                        // it.
                        context.Entities.Remove(data);
                        if (!ex.IsSqlServerDuplicateException())
                        {
                            throw;
                        }
                        if (ex.IsSqlServerDuplicateException())
                        {
                            if (reReadOnInsertDuplicate == true)
                            {
                                // Returns the row the competing writer stored, read without
                                // creating it.
                                var data1 = GetEntity(context, nsId, entityName, false, true);
                                return data1;
                            }
                        }
                        throw;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Resolves the namespace on the local machine, then the entity within it. autoCreate
        /// applies to both steps, and duplicate re-reads stay on by default.
        /// </summary>
        internal static Entity GetEntity(CnDODataEntities context, string nsName, string entityName, bool autoCreate = true)
        {
            var nsData = GetNameSpace(context, nsName, autoCreate);
            // The namespace is absent and was not created.
            if(nsData == null)
            {
                return null;
            }

            var data = GetEntity(context, nsData.ID, entityName, autoCreate);
            return data;
        }

        /// <summary>
        /// T is unconstrained, so for a non-nullable value type the null test is always false and
        /// nothing is thrown.
        /// </summary>
        internal static void ThrowEntityNotFoundIfNull<T>(T entity, object[] values)
        {
            if(entity == null)
            {
                ThrowEntityNotFound<T>(values);
            }
        }

        internal static void ThrowEntityNotFound<T>(object[] values, MetadataExceptionEnum metadataExceptionType = MetadataExceptionEnum.EntityNotFound)
        {
            string methodName = null;
            // Frame 1 is the immediate caller of this method, so its name prefixes the message;
            // when reached through ThrowEntityNotFoundIfNull, that helper's own name is recorded.
            StackFrame frame = new StackFrame(1);
            if (frame != null)
            {
                var method = frame.GetMethod();
                if (method != null)
                {
                    methodName = method.Name;
                }
            }

            string entityName = typeof(T).FullName;
            StringBuilder exceptionToThrowBuilder = new StringBuilder();
            if (methodName != null)
            {
                exceptionToThrowBuilder.Append("[" + methodName + "]");
            }
            exceptionToThrowBuilder.Append("Entity of type [");
            exceptionToThrowBuilder.Append(entityName);
            exceptionToThrowBuilder.Append("] not found. ");

            // The key values are appended, joined by ", ". For example, T = Machine with values
            // {"HOST1"} called from Find gives "[Find]Entity of type
            // [ZalviRo.MS.OData.OrmCache.Machine] not found. HOST1".
            var stringValues = string.Join(", ", values);
            exceptionToThrowBuilder.Append(stringValues);

            throw new MetadataException(exceptionToThrowBuilder.ToString(), metadataExceptionType);
        }

        /// <summary>
        /// Unlike the generic overload, this message names the namespace and entity and carries no
        /// caller name.
        /// </summary>
        internal static void ThrowEntityNotFound(string nsName, string entityName, MetadataExceptionEnum metadataExceptionType = MetadataExceptionEnum.EntityNotFound)
        {
            throw new MetadataException("Entity [" + entityName + "] in namespace [" + nsName + "] is not available.", metadataExceptionType);
        }

        /// <summary>
        /// Throws a plain Exception, not MetadataException, so handlers that catch only
        /// MetadataException do not see it.
        /// </summary>
        internal static void ThrowUserEntityNotFound(string user, string nsName, string entityName)
        {
            throw new Exception("Entity [" + entityName + "] in namespace [" + nsName + "] is not available for user [" + user + "].");
        }
    }
}
