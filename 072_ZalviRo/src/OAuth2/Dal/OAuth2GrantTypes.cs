/*
 * Lookup entity for a grant type name, with the GrantType rows that link it to clients.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System.Collections.Generic;
    
    public class OAuth2GrantTypes
    {
        public OAuth2GrantTypes()
        {
            // Starts empty rather than null.
            this.GrantTypes = new HashSet<GrantType>();
        }
    
        public int OAuth2GrantType_ID { get; set; }
        public string OAuth2GrantType { get; set; }
    
        public virtual ICollection<GrantType> GrantTypes { get; set; }
    }
}
