/*
 * Entity Framework context over the ORM cache tables, with one DbSet per row class and an event
 * that the SaveChanges override raises for each deleted data path.
 */
namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class CnDODataEntities : DbContext
    {
        /// <summary>
        /// "name=CnDODataEntities" makes DbContext look up a connection string of that name in the
        /// application configuration.
        /// </summary>
        public CnDODataEntities()
            : base("name=CnDODataEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Code First model building, so the model must come from the
            // csdl/ssdl/msl metadata named in the connection string, like the template that Common
            // builds.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Association> Associations { get; set; }
        public virtual DbSet<CachingRule> CachingRules { get; set; }
        public virtual DbSet<Column> Columns { get; set; }
        public virtual DbSet<Entity> Entities { get; set; }
        public virtual DbSet<EntitiesDataPath> EntitiesDataPaths { get; set; }
        public virtual DbSet<EntitiesParametersValue> EntitiesParametersValues { get; set; }
        public virtual DbSet<Machine> Machines { get; set; }
        public virtual DbSet<NameSpace> NameSpaces { get; set; }
        public virtual DbSet<Relation> Relations { get; set; }
        public virtual DbSet<UserAndEntity> UserAndEntities { get; set; }
        public virtual DbSet<User> Users { get; set; }

        /// <summary>
        /// Raised by SaveChanges before the base save runs, once for each tracked EntitiesDataPath
        /// that is marked Deleted.
        /// </summary>
        public event EventHandler<EntityPathDeletedArgs> OnEntityPathDeleted;
    }
}
