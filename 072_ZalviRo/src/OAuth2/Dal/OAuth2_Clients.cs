/*
 * Client entity holding its identifier string, secret, name and creation date, plus collections of
 * its grant types, response types, redirect URIs and JavaScript origins.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System;
    using System.Collections.Generic;
    
    public class OAuth2_Clients
    {
        public OAuth2_Clients()
        {
            // All four collections start as empty sets, so a new client can have children added
            // before it is saved.
            this.OAuth2_ClientsGrantTypes = new HashSet<OAuth2_ClientsGrantTypes>();
            this.OAuth2_ClientsResponseTypes = new HashSet<OAuth2_ClientsResponseTypes>();
            this.OAuth2_RedirectUris = new HashSet<OAuth2_RedirectUris>();
            this.OAuth2_JSOrigins = new HashSet<OAuth2_JSOrigins>();
        }
    
        public int Client_ID { get; set; }
        public string Client { get; set; }
        public string Secret { get; set; }
        public string Name { get; set; }
        public System.DateTime CreationDate { get; set; }
    
        /// <summary>
        /// Virtual so that Entity Framework can substitute proxies that load these collections on
        /// demand.
        /// </summary>
        public virtual ICollection<OAuth2_ClientsGrantTypes> OAuth2_ClientsGrantTypes { get; set; }
        public virtual ICollection<OAuth2_ClientsResponseTypes> OAuth2_ClientsResponseTypes { get; set; }
        public virtual ICollection<OAuth2_RedirectUris> OAuth2_RedirectUris { get; set; }
        public virtual ICollection<OAuth2_JSOrigins> OAuth2_JSOrigins { get; set; }
    }
}
