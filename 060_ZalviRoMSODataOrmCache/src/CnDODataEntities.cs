/*
 * Entity Framework database-first context over the cache metadata tables, with one DbSet per
 * table. SaveChanges raises OnEntityPathDeleted for each EntitiesDataPath marked for deletion
 * before the changes reach the database, so subscribers can act on the stored path while it is
 * still known.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
[DbConfigurationType(typeof(CnDODataDbConfiguration))]
public class CnDODataEntities : DbContext
{
    static CnDODataEntities()
    {

    }

    public CnDODataEntities()
        : base("name=CnDODataEntities")
    {

    }

    /// <summary>
    /// CnDODataEntitiesCodeFirst uses this constructor; right after construction it passes this
    /// context's connection to CnDODataDbConfiguration.NameDatabaseDbo.
    /// </summary>
    public CnDODataEntities(string connectionString)
        : base(connectionString)
    {
        CnDODataDbConfiguration.NameDatabaseDbo(Database.Connection);
    }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
        throw new UnintentionalCodeFirstException();
    }

    public virtual DbSet<Association> Associations { get; set; }

    public virtual DbSet<CachingRule> CachingRules { get; set; }

    public virtual DbSet<Column> Columns { get; set; }

    public virtual DbSet<EntitiesDataPath> EntitiesDataPaths { get; set; }

    public virtual DbSet<EntitiesParametersValue> EntitiesParametersValues { get; set; }

    public virtual DbSet<Machine> Machines { get; set; }

    public virtual DbSet<NameSpace> NameSpaces { get; set; }

    public virtual DbSet<Relation> Relations { get; set; }

    public virtual DbSet<UserAndEntity> UserAndEntities { get; set; }

    public virtual DbSet<User> Users { get; set; }

    public virtual DbSet<Entity> Entities { get; set; }

        public event EventHandler<EntityPathDeletedArgs> OnEntityPathDeleted;

        public override int SaveChanges()
        {
            // The change tracker is scanned only when a handler is subscribed; otherwise this is a
            // plain save.
            if (this.OnEntityPathDeleted != null)
            {
                var sqlDeletedEntities = from data in this.ChangeTracker.Entries()
                                         where (data.State == System.Data.Entity.EntityState.Deleted) && (data.Entity is EntitiesDataPath)
                                         select (data.Entity);

                foreach (var value in sqlDeletedEntities)
                {
                    var entitiesDataPath = (value as EntitiesDataPath);
                    // This navigation chain must resolve for every deleted path; a null link
                    // throws here, before anything is saved.
                    var user = entitiesDataPath.EntitiesParametersValue.UserAndEntity.User.Name;

                    var eventArgs = new EntityPathDeletedArgs()
                    {
                        Path = entitiesDataPath.RelativePath,
                        PathType = entitiesDataPath.PathType
                    };

                    // Handlers run before base.SaveChanges, so they have already been called even
                    // if the save then fails.
                    this.OnEntityPathDeleted(this, eventArgs);
                }
            }

            return base.SaveChanges();
        }

        public int SaveChanges_FOR_DEBUG_LINE_TO_REMOVE()
        {
            return base.SaveChanges();
        }
}

}
