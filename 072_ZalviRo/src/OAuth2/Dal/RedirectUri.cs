/*
 * Redirect URI entity owned by a Client; the address itself is held in RedirectUri1.
 */
namespace ZalviRo.OAuth2.Dal
{
    public class RedirectUri
    {
        public int RedirectUri_ID { get; set; }
        public int Client_ID { get; set; }
        public string RedirectUri1 { get; set; }
    
        public virtual Client Client { get; set; }
    }
}
