namespace ZalviRo.Driver.WCF
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public partial class CnDBAIEntitiesInsertIdentity : DbContext
    {
        /// <summary>
        /// Uses its own connection string, CnDBAIEntitiesInsertIdentity, and a separate model that
        /// exposes only the II entity types.
        /// </summary>
        public CnDBAIEntitiesInsertIdentity()
            : base("name=CnDBAIEntitiesInsertIdentity")
        {
        }
    
        /// <summary>
        /// Same as CnDBAIEntities: the model must come from the connection string metadata.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<MenuII> MenuIIs { get; set; }
        public virtual DbSet<ModParamII> ModParamIIs { get; set; }
        public virtual DbSet<RightII> RightIIs { get; set; }
        public virtual DbSet<RssfeedII> RssfeedIIs { get; set; }
        public virtual DbSet<CompanyII> CompanyIIs { get; set; }
    }
}
