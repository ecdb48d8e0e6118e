namespace ZalviRo.OAuth2.Dal
{
    using System;
    using System.Collections.Generic;
    
    public class Client
    {
        public Client()
        {
            this.GrantTypes = new HashSet<GrantType>();
            this.ResponseTypes = new HashSet<ResponseType>();
            this.RedirectUris = new HashSet<RedirectUri>();
            this.AccessTokens = new HashSet<AccessToken>();
            this.RefreshTokens = new HashSet<RefreshToken>();
        }
    
        public int Client_ID { get; set; }
        public string Client1 { get; set; }
        public string Secret { get; set; }
    
        public virtual ICollection<GrantType> GrantTypes { get; set; }
        public virtual ICollection<ResponseType> ResponseTypes { get; set; }
        public virtual ICollection<RedirectUri> RedirectUris { get; set; }
        public virtual ICollection<AccessToken> AccessTokens { get; set; }
        public virtual ICollection<RefreshToken> RefreshTokens { get; set; }
    }
}
