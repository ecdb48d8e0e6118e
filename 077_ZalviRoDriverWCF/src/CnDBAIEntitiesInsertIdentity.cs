/*
 * Second Entity Framework context with its own connection string entry, exposing five entity sets
 * whose model comes from the static MapInsertIdentityTables on CnDBAIEntities rather than from
 * MapTables.
 */
namespace ZalviRo.Driver.WCF
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public partial class CnDBAIEntitiesInsertIdentity : DbContext
    {
        /// <summary>
        /// Needs a configuration entry named CnDBAIEntitiesInsertIdentity, separate from the one
        /// the main context uses.
        /// </summary>
        public CnDBAIEntitiesInsertIdentity()
            : base("name=CnDBAIEntitiesInsertIdentity")
        {
        }
    
        /// <summary>
        /// Same tables as CnDBAIEntities, keys given by the caller (CnDBAIEntities.Model.cs).
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            CnDBAIEntities.MapInsertIdentityTables(modelBuilder);
        }
    
        public virtual DbSet<MenuII> MenuIIs { get; set; }
        public virtual DbSet<ModParamII> ModParamIIs { get; set; }
        public virtual DbSet<RightII> RightIIs { get; set; }
        public virtual DbSet<RssfeedII> RssfeedIIs { get; set; }
        public virtual DbSet<CompanyII> CompanyIIs { get; set; }
    }
}
