/*
 * Join row linking one OAuth2_Clients record to one OAuth2_ResponseTypes record through Client_ID
 * and OAuth2ResponseType_ID.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class OAuth2_ClientsResponseTypes
    {
        public int ClientResponseType_ID { get; set; }
        public int Client_ID { get; set; }
        public int OAuth2ResponseType_ID { get; set; }
    
        public virtual OAuth2_Clients OAuth2_Clients { get; set; }
        public virtual OAuth2_ResponseTypes OAuth2_ResponseTypes { get; set; }
    }
}
