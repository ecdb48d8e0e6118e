/*
 * Entity row tying a Client to one OAuth2ResponseTypes entry through Client_ID and
 * OAuth2ResponseType_ID.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class ResponseType
    {
        public int ResponseType_ID { get; set; }
        public int Client_ID { get; set; }
        public int OAuth2ResponseType_ID { get; set; }
    
        public virtual Client Client { get; set; }
        public virtual OAuth2ResponseTypes OAuth2ResponseTypes { get; set; }
    }
}
