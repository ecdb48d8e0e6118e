/*
 * Entity row tying a Client to one OAuth2GrantTypes entry through the Client_ID and
 * OAuth2GrantType_ID keys.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class GrantType
    {
        public int GrantType_ID { get; set; }
        public int Client_ID { get; set; }
        public int OAuth2GrantType_ID { get; set; }
    
        public virtual Client Client { get; set; }
        public virtual OAuth2GrantTypes OAuth2GrantTypes { get; set; }
    }
}
