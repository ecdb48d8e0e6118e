/*
 * One redirect URI string registered for the client identified by Client_ID.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class OAuth2_RedirectUris
    {
        public int RedirectUri_ID { get; set; }
        public int Client_ID { get; set; }
        public string RedirectUri { get; set; }
    
        public virtual OAuth2_Clients OAuth2_Clients { get; set; }
    }
}
