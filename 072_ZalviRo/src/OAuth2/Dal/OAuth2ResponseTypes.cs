/*
 * Lookup entity for a response type name, together with the ResponseType rows that link it to
 * clients.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System.Collections.Generic;
    
    public class OAuth2ResponseTypes
    {
        public OAuth2ResponseTypes()
        {
            // Empty, not null, on a new instance.
            this.ResponseTypes = new HashSet<ResponseType>();
        }
    
        public int OAuth2ResponseType_ID { get; set; }
        public string OAuth2ResponseType { get; set; }
    
        public virtual ICollection<ResponseType> ResponseTypes { get; set; }
    }
}
