/*
 * Join row linking one OAuth2_Clients record to one OAuth2_GrantTypes record by their integer
 * keys.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class OAuth2_ClientsGrantTypes
    {
        public int ClientGrantType_ID { get; set; }
        public int Client_ID { get; set; }
        public int OAuth2GrantType_ID { get; set; }
    
        public virtual OAuth2_Clients OAuth2_Clients { get; set; }
        public virtual OAuth2_GrantTypes OAuth2_GrantTypes { get; set; }
    }
}
