namespace ZalviRo.OAuth2.Dal
{
    using System;
    
    public class AccessToken
    {
        public long AccessToken_ID { get; set; }
        public int Client_ID { get; set; }
        public byte[] AccessToken1 { get; set; }
        public System.DateTime ExpirationTimeUTC { get; set; }
        public string UserId { get; set; }
        public int AuthMode { get; set; }
        public string Scope { get; set; }
        public string Password { get; set; }
    
        public virtual Client Client { get; set; }
    }
}
