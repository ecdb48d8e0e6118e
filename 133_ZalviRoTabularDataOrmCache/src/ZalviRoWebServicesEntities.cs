/*
 * Entity Framework context for the cache tables CacheCatalogs, Infoes and References and for the
 * database's stored procedures and functions. On SQL Server, the store functions and procedures
 * run through ObjectContext. On other connections, the time, object-id and reference-count calls
 * switch to the WithoutFunction and WithoutProcedure helpers of this partial class, while NR_Lock
 * and NR_Unlock always call the store function. A context built with impersonation parameters runs
 * as that user until it is disposed.
 */
using ZalviRo.Core.Security.Principal;
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;

namespace ZalviRo.TabularData.OrmCache
{
    /// <summary>
    /// The attribute makes Entity Framework use ZalviRoWebServicesEntitiesConfiguration as the
    /// configuration for this context.
    /// </summary>
    [DbConfigurationType(typeof(ZalviRoWebServicesEntitiesConfiguration))]
    public partial class ZalviRoWebServicesEntities : DbContext
    {
        private IImpersonatedUser _impersonatedUser = null;
        private bool _disposed = false;

        /// <summary>
        /// Binds the store functions first, then impersonates when parameters are given. If
        /// impersonation fails, any user already obtained is disposed and the error is rethrown, so
        /// a failed constructor leaves no impersonation behind.
        /// </summary>
        public ZalviRoWebServicesEntities(string connectionString, ImpersonateUserParameters impersonateUserParameters = null)
            : base(connectionString)
        {
            BindStoreFunctions();
            try
            {
                if (impersonateUserParameters != null)
                {
                    ImpersonateUser iu = new ImpersonateUser();
                    _impersonatedUser = iu.ImpersonateEx(impersonateUserParameters);
                }
            }
            catch (System.Exception)
            {
                if (_impersonatedUser != null)
                {
                    _impersonatedUser.Dispose();
                    _impersonatedUser = null;
                }

                throw;
            }
        }

        /// <summary>
        /// The base context is disposed first, then the impersonated user is released and nulled,
        /// so a repeated call does not release it twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!_disposed)
            {
                _disposed = false;

                if (_impersonatedUser != null)
                {
                    _impersonatedUser.Dispose();
                    _impersonatedUser = null;
                }
            }
        }

        /// <summary>
        /// Reads the connection string from the configuration entry of that name.
        /// </summary>
        public ZalviRoWebServicesEntities()
            : base("name=ZalviRoWebServicesEntities")
        {
        }

        /// <summary>
        /// Where the model files of the database-first mapping are not named (a configured connection,
        /// e.g. SQLite), the model is built from the mapping in ZalviRoWebServicesEntities.Model.cs.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            MapTables(modelBuilder);
        }

        public virtual DbSet<CacheCatalog> CacheCatalogs { get; set; }
        public virtual DbSet<Info> Infoes { get; set; }
        public virtual DbSet<Reference> References { get; set; }

        public virtual int NR_Lock(string operation_id)
        {
            // A null id is passed as a string-typed parameter, so Entity Framework still gets the
            // parameter type.
            var operation_idParameter = operation_id != null ?
                new ObjectParameter("operation_id", operation_id) :
                new ObjectParameter("operation_id", typeof(string));


            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("NR_Lock", operation_idParameter);
        }

        public virtual int NR_Unlock(string operation_id, Nullable<int> bIgnoreLockedByAnother)
        {
            var operation_idParameter = operation_id != null ?
                new ObjectParameter("operation_id", operation_id) :
                new ObjectParameter("operation_id", typeof(string));


            // A null flag is sent as an int-typed parameter with no value.
            var bIgnoreLockedByAnotherParameter = bIgnoreLockedByAnother.HasValue ?
                new ObjectParameter("bIgnoreLockedByAnother", bIgnoreLockedByAnother) :
                new ObjectParameter("bIgnoreLockedByAnother", typeof(int));


            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("NR_Unlock", operation_idParameter, bIgnoreLockedByAnotherParameter);
        }

        /// <summary>
        /// The attribute maps the method to the store function of that name when it is used inside
        /// a LINQ to Entities query.
        /// </summary>
        [DbFunction("ZalviRoWebServicesEntities", "GetCurrentTimeUTC")]
        public virtual IQueryable<Nullable<System.DateTime>> GetCurrentTimeUTC()
        {
            // Other databases get a one-element local queryable holding the time from
            // GetCurrentTimeUTCWithoutFunction, so callers get an IQueryable on either path.
            if (!(Database.Connection is SqlConnection))
                return new[] { (DateTime?)GetCurrentTimeUTCWithoutFunction() }.AsQueryable();

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<Nullable<System.DateTime>>("[ZalviRoWebServicesEntities].[GetCurrentTimeUTC]()");
        }

        [DbFunction("ZalviRoWebServicesEntities", "GetObjectID")]
        public virtual IQueryable<Nullable<int>> GetObjectID(string objName)
        {
            if (!(Database.Connection is SqlConnection))
                return new[] { GetObjectIDWithoutFunction(objName) }.AsQueryable();

            var objNameParameter = objName != null ?
                new ObjectParameter("objName", objName) :
                new ObjectParameter("objName", typeof(string));


            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<Nullable<int>>("[ZalviRoWebServicesEntities].[GetObjectID](@objName)", objNameParameter);
        }

        [DbFunction("ZalviRoWebServicesEntities", "GetObjectID2")]
        public virtual IQueryable<Nullable<int>> GetObjectID2(string objName)
        {
            // Other databases use the same fallback as GetObjectID, so both methods return the
            // same value there.
            if (!(Database.Connection is SqlConnection))
                return new[] { GetObjectIDWithoutFunction(objName) }.AsQueryable();

            var objNameParameter = objName != null ?
                new ObjectParameter("objName", objName) :
                new ObjectParameter("objName", typeof(string));


            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<Nullable<int>>("[ZalviRoWebServicesEntities].[GetObjectID2](@objName)", objNameParameter);
        }

        /// <summary>
        /// AddRemoveReference calls this with release false when it takes a reference and with true
        /// when it releases one. Other databases go through AddRemoveReferenceWithoutProcedure with
        /// the same arguments.
        /// </summary>
        public virtual int TDC_AddRemoveReference(Nullable<int> cacheCatalog_ID, Nullable<bool> release)
        {
            if (!(Database.Connection is SqlConnection))
                return AddRemoveReferenceWithoutProcedure(cacheCatalog_ID, release);

            var cacheCatalog_IDParameter = cacheCatalog_ID.HasValue ?
                new ObjectParameter("cacheCatalog_ID", cacheCatalog_ID) :
                new ObjectParameter("cacheCatalog_ID", typeof(int));


            var releaseParameter = release.HasValue ?
                new ObjectParameter("release", release) :
                new ObjectParameter("release", typeof(bool));


            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("TDC_AddRemoveReference", cacheCatalog_IDParameter, releaseParameter);
        }
    }
}
