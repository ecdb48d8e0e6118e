/*
 * Response type lookup on the OAuth2_ side, with the client links that reference this response
 * type.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System.Collections.Generic;
    
    public class OAuth2_ResponseTypes
    {
        public OAuth2_ResponseTypes()
        {
            // Starts as an empty set, so callers can add links immediately.
            this.OAuth2_ClientsResponseTypes = new HashSet<OAuth2_ClientsResponseTypes>();
        }
    
        public int OAuth2ResponseType_ID { get; set; }
        public string OAuth2ResponseType { get; set; }
    
        public virtual ICollection<OAuth2_ClientsResponseTypes> OAuth2_ClientsResponseTypes { get; set; }
    }
}
