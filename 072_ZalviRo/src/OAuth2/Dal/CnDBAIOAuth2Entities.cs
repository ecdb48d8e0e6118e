namespace ZalviRo.OAuth2.Dal
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using ZalviRo.OAuth2.Dto.CnDBAI;

    /// <summary>
    /// The OAuth2 clients registered in the CnDBAI database (OAuth2_* tables): their redirect URIs,
    /// JavaScript origins, grant and response types. Its model comes from the connection string
    /// named CnDBAIOAuth2Entities, like CnDOAuth2Entities.
    /// </summary>
    public class CnDBAIOAuth2Entities : DbContext
    {
        public CnDBAIOAuth2Entities()
            : base("name=CnDBAIOAuth2Entities")
        {
        }

        static CnDBAIOAuth2Entities()
        {
            Database.SetInitializer(new ZalviRo.Driver.WCF.SchemaInitializer<CnDBAIOAuth2Entities>("CnDBAI.sql"));
        }

        /// <summary>
        /// The OAuth2_* tables of CnDBAI.sql; the links are found by their column names.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            modelBuilder.Entity<OAuth2_Clients>().HasKey(data => data.Client_ID);
            modelBuilder.Entity<OAuth2_GrantTypes>().HasKey(data => data.OAuth2GrantType_ID);
            modelBuilder.Entity<OAuth2_ResponseTypes>().HasKey(data => data.OAuth2ResponseType_ID);
            modelBuilder.Entity<OAuth2_ClientsGrantTypes>().HasKey(data => data.ClientGrantType_ID);
            modelBuilder.Entity<OAuth2_ClientsResponseTypes>().HasKey(data => data.ClientResponseType_ID);
            modelBuilder.Entity<OAuth2_RedirectUris>().HasKey(data => data.RedirectUri_ID);
            modelBuilder.Entity<OAuth2_JSOrigins>().HasKey(data => data.JSOrigin_ID);
        }

        public virtual DbSet<OAuth2_Clients> OAuth2_Clients { get; set; }
        public virtual DbSet<OAuth2_GrantTypes> OAuth2_GrantTypes { get; set; }
        public virtual DbSet<OAuth2_ResponseTypes> OAuth2_ResponseTypes { get; set; }
        public virtual DbSet<OAuth2_ClientsGrantTypes> OAuth2_ClientsGrantTypes { get; set; }
        public virtual DbSet<OAuth2_ClientsResponseTypes> OAuth2_ClientsResponseTypes { get; set; }
        public virtual DbSet<OAuth2_RedirectUris> OAuth2_RedirectUris { get; set; }
        public virtual DbSet<OAuth2_JSOrigins> OAuth2_JSOrigins { get; set; }

        public static CnDBAIOAuth2Entities GetContext()
        {
            return new CnDBAIOAuth2Entities();
        }

        private IQueryable<OAuth2_Clients> ClientsWithLinks()
        {
            return OAuth2_Clients
                .Include(data => data.OAuth2_ClientsGrantTypes.Select(link => link.OAuth2_GrantTypes))
                .Include(data => data.OAuth2_ClientsResponseTypes.Select(link => link.OAuth2_ResponseTypes))
                .Include(data => data.OAuth2_RedirectUris)
                .Include(data => data.OAuth2_JSOrigins);
        }

        private OAuth2_Clients FindClient(string clientID)
        {
            var client = OAuth2_Clients.Where(data => data.Client == clientID).FirstOrDefault();
            if (client == null)
            {
                throw new ArgumentException("Unknown client id: " + clientID, "clientID");
            }
            return client;
        }

        public OAuth2_ClientDto GetClient(string clientID)
        {
            var entity = ClientsWithLinks().Where(data => data.Client == clientID).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<OAuth2_ClientDto>(entity);
        }

        public OAuth2_JSOriginDto GetJSOrigin(int clientID, string origin)
        {
            var entity = OAuth2_JSOrigins.Where(data => data.Client_ID == clientID && data.JSOrigin == origin).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<OAuth2_JSOriginDto>(entity);
        }

        public OAuth2_RedirectUriDto GetRedirectUri(int clientID, string redirectUri)
        {
            var entity = OAuth2_RedirectUris.Where(data => data.Client_ID == clientID && data.RedirectUri == redirectUri).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<OAuth2_RedirectUriDto>(entity);
        }

        public List<OAuth2_ClientDto> GetClientIDs()
        {
            return ClientsWithLinks().OrderBy(data => data.Name).ToList()
                .Select(data => DalAutoMapper.Mapper.Map<OAuth2_ClientDto>(data)).ToList();
        }

        public void DeleteClientID(string clientID)
        {
            var client = FindClient(clientID);
            OAuth2_ClientsGrantTypes.RemoveRange(OAuth2_ClientsGrantTypes.Where(data => data.Client_ID == client.Client_ID));
            OAuth2_ClientsResponseTypes.RemoveRange(OAuth2_ClientsResponseTypes.Where(data => data.Client_ID == client.Client_ID));
            OAuth2_RedirectUris.RemoveRange(OAuth2_RedirectUris.Where(data => data.Client_ID == client.Client_ID));
            OAuth2_JSOrigins.RemoveRange(OAuth2_JSOrigins.Where(data => data.Client_ID == client.Client_ID));
            OAuth2_Clients.Remove(client);
            SaveChanges();
        }

        public void AddNewClientID(string clientID, string clientName, string secret, DateTime creationDate, List<string> redirectUris, List<string> javascriptOrigins)
        {
            if (OAuth2_Clients.Any(data => data.Client == clientID))
            {
                throw new ArgumentException("This client id already exists: " + clientID, "clientID");
            }

            var client = OAuth2_Clients.Add(new OAuth2_Clients
            {
                Client = clientID,
                Name = clientName,
                Secret = secret,
                CreationDate = creationDate
            });
            SetLinks(client, redirectUris, javascriptOrigins);
            SaveChanges();
        }

        public void UpdateClientID(string clientID, string clientName, List<string> redirectUris, List<string> javascriptOrigins)
        {
            var client = FindClient(clientID);
            client.Name = clientName;
            OAuth2_RedirectUris.RemoveRange(OAuth2_RedirectUris.Where(data => data.Client_ID == client.Client_ID));
            OAuth2_JSOrigins.RemoveRange(OAuth2_JSOrigins.Where(data => data.Client_ID == client.Client_ID));
            SetLinks(client, redirectUris, javascriptOrigins);
            SaveChanges();
        }

        private void SetLinks(OAuth2_Clients client, List<string> redirectUris, List<string> javascriptOrigins)
        {
            foreach (var uri in redirectUris ?? new List<string>())
            {
                OAuth2_RedirectUris.Add(new OAuth2_RedirectUris { OAuth2_Clients = client, RedirectUri = uri });
            }
            foreach (var origin in javascriptOrigins ?? new List<string>())
            {
                OAuth2_JSOrigins.Add(new OAuth2_JSOrigins { OAuth2_Clients = client, JSOrigin = origin });
            }
        }

        /// <summary>
        /// Lets the client use a grant type ("token", "code"...), the grant type being added to
        /// the known ones when new.
        /// </summary>
        public void AllowClientGrantType(string clientID, string grantType)
        {
            var client = FindClient(clientID);
            var type = OAuth2_GrantTypes.Where(data => data.OAuth2GrantType == grantType).FirstOrDefault()
                       ?? OAuth2_GrantTypes.Add(new OAuth2_GrantTypes { OAuth2GrantType = grantType });
            if (!OAuth2_ClientsGrantTypes.Any(data => data.Client_ID == client.Client_ID && data.OAuth2_GrantTypes.OAuth2GrantType == grantType))
            {
                OAuth2_ClientsGrantTypes.Add(new OAuth2_ClientsGrantTypes { OAuth2_Clients = client, OAuth2_GrantTypes = type });
            }
            SaveChanges();
        }

        public void AllowClientResponseType(string clientID, string responseType)
        {
            var client = FindClient(clientID);
            var type = OAuth2_ResponseTypes.Where(data => data.OAuth2ResponseType == responseType).FirstOrDefault()
                       ?? OAuth2_ResponseTypes.Add(new OAuth2_ResponseTypes { OAuth2ResponseType = responseType });
            if (!OAuth2_ClientsResponseTypes.Any(data => data.Client_ID == client.Client_ID && data.OAuth2_ResponseTypes.OAuth2ResponseType == responseType))
            {
                OAuth2_ClientsResponseTypes.Add(new OAuth2_ClientsResponseTypes { OAuth2_Clients = client, OAuth2_ResponseTypes = type });
            }
            SaveChanges();
        }
    }
}
