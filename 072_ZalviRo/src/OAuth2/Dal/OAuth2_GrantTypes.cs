/*
 * Grant type lookup on the OAuth2_ side, listing the client links that reference this grant type
 * name.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System.Collections.Generic;
    
    public class OAuth2_GrantTypes
    {
        public OAuth2_GrantTypes()
        {
            // Initialised empty.
            this.OAuth2_ClientsGrantTypes = new HashSet<OAuth2_ClientsGrantTypes>();
        }
    
        public int OAuth2GrantType_ID { get; set; }
        public string OAuth2GrantType { get; set; }
    
        public virtual ICollection<OAuth2_ClientsGrantTypes> OAuth2_ClientsGrantTypes { get; set; }
    }
}
