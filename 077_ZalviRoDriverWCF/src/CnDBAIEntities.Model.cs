namespace ZalviRo.Driver.WCF
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration.Conventions;

    /// <summary>
    /// The mapping of the CnDBAI tables (the database-first model files are absent): keys and the
    /// links whose column names differ from the keys they point at. The tables are those of the
    /// schema CnDBAI.sql, which creates the database when it is missing.
    /// </summary>
    public partial class CnDBAIEntities
    {
        static CnDBAIEntities()
        {
            Database.SetInitializer(new SchemaInitializer<CnDBAIEntities>("CnDBAI.sql"));
        }

        internal static void MapTables(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Entity<Companies>().HasKey(data => data.CompanyID);
            modelBuilder.Entity<DDI>().HasKey(data => new { data.CompanyID, data.Alias_DDI });
            modelBuilder.Entity<Data_Domain_Paths>().HasKey(data => new { data.CompanyID, data.User_Domain, data.Alias_DDI });
            modelBuilder.Entity<HomePages>().HasKey(data => new { data.CompanyID, data.User, data.Title });
            modelBuilder.Entity<LastDocuments>().HasKey(data => new { data.companyID, data.user, data.queryString });
            modelBuilder.Entity<LastExports>().HasKey(data => new { data.companyID, data.user, data.baseQueryString });
            modelBuilder.Entity<Menus>().HasKey(data => data.MenuID);
            modelBuilder.Entity<Menu_Links>().HasKey(data => new { data.CompanyID, data.User_Domain, data.MenuID });
            modelBuilder.Entity<ModParam>().HasKey(data => data.N_);
            modelBuilder.Entity<ModParamUserValue>().HasKey(data => new { data.N_, data.CompanyID, data.User_ID });
            modelBuilder.Entity<ModParamValue>().HasKey(data => new { data.N_, data.CompanyID, data.User_Domain });
            modelBuilder.Entity<Passwords>().HasKey(data => new { data.CompanyID, data.User_ID, data.Alias_DDI });
            modelBuilder.Entity<Rights>().HasKey(data => data.RightID);
            modelBuilder.Entity<Rssfeed>().HasKey(data => data.RssID);
            modelBuilder.Entity<RssFeedStatus>().HasKey(data => new { data.RssID, data.User });
            modelBuilder.Entity<RssNewStatus>().HasKey(data => new { data.RssID, data.User });
            modelBuilder.Entity<User_Domains>().HasKey(data => new { data.CompanyID, data.User_Domain });
            modelBuilder.Entity<User_Domain_Links>().HasKey(data => new { data.CompanyID, data.User_Domain, data.User_ID });
            modelBuilder.Entity<Users>().HasKey(data => new { data.CompanyID, data.User_ID });
            modelBuilder.Entity<Version>().HasKey(data => new { data.Major, data.Minor, data.Release });
            modelBuilder.Entity<zalviroSecureLock>().HasKey(data => data.lockID);

            modelBuilder.Entity<UserRights>().HasKey(data => new { data.RightID, data.CompanyID, data.UserID })
                .HasRequired(data => data.Users).WithMany(data => data.UserRights).HasForeignKey(data => new { data.CompanyID, data.UserID });
            modelBuilder.Entity<UserDomainRights>().HasKey(data => new { data.RightID, data.CompanyID, data.UserDomain })
                .HasRequired(data => data.User_Domains).WithMany(data => data.UserDomainRights).HasForeignKey(data => new { data.CompanyID, data.UserDomain });
        }

        /// <summary>
        /// The tables written through CnDBAIEntitiesInsertIdentity, whose keys are given by the caller.
        /// </summary>
        internal static void MapInsertIdentityTables(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<CompanyII>().ToTable("Companies").HasKey(data => data.CompanyID)
                .Property(data => data.CompanyID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<MenuII>().ToTable("Menus").HasKey(data => data.MenuID)
                .Property(data => data.MenuID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<ModParamII>().ToTable("ModParam").HasKey(data => data.N_)
                .Property(data => data.N_).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<RightII>().ToTable("Rights").HasKey(data => data.RightID)
                .Property(data => data.RightID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<RssfeedII>().ToTable("Rssfeed").HasKey(data => data.RssID)
                .Property(data => data.RssID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }

    public partial class CnDBAIEntitiesInsertIdentity
    {
        static CnDBAIEntitiesInsertIdentity()
        {
            Database.SetInitializer(new SchemaInitializer<CnDBAIEntitiesInsertIdentity>("CnDBAI.sql"));
        }
    }
}
