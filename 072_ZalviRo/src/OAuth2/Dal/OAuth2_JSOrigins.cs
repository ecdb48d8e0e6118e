/*
 * One JavaScript origin string allowed for the client identified by Client_ID.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class OAuth2_JSOrigins
    {
        public int JSOrigin_ID { get; set; }
        public int Client_ID { get; set; }
        public string JSOrigin { get; set; }
    
        public virtual OAuth2_Clients OAuth2_Clients { get; set; }
    }
}
