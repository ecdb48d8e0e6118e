namespace ZalviRo.OAuth2.Dal
{
    using System.Data.Entity;

    /// <summary>
    /// The mapping of the CnDOAuth2 tables (the database-first model files are absent): the table
    /// of each set, the keys, and the columns that the entities hold under another name. The
    /// tables are those of the schema CnDOAuth2.sql, which creates the database when it is missing.
    /// </summary>
    public partial class CnDOAuth2Entities
    {
        internal static void MapTables(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Client>().ToTable("Clients").HasKey(data => data.Client_ID)
                .Property(data => data.Client1).HasColumnName("Client");
            modelBuilder.Entity<GrantType>().ToTable("GrantTypes").HasKey(data => data.GrantType_ID);
            modelBuilder.Entity<OAuth2GrantTypes>().ToTable("OAuth2GrantTypes").HasKey(data => data.OAuth2GrantType_ID);
            modelBuilder.Entity<ResponseType>().ToTable("ResponseTypes").HasKey(data => data.ResponseType_ID);
            modelBuilder.Entity<OAuth2ResponseTypes>().ToTable("OAuth2ResponseTypes").HasKey(data => data.OAuth2ResponseType_ID);
            modelBuilder.Entity<RedirectUri>().ToTable("RedirectUris").HasKey(data => data.RedirectUri_ID)
                .Property(data => data.RedirectUri1).HasColumnName("RedirectUri");
            modelBuilder.Entity<AccessToken>().ToTable("AccessTokens").HasKey(data => data.AccessToken_ID)
                .Property(data => data.AccessToken1).HasColumnName("AccessToken");
            modelBuilder.Entity<RefreshToken>().ToTable("RefreshTokens").HasKey(data => data.RefreshToken_ID)
                .Property(data => data.RefreshToken1).HasColumnName("RefreshToken");
        }
    }
}
