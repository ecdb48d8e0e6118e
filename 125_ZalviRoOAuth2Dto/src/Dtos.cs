/*
 * A second set of data classes, covering issued access and refresh tokens and clients with their
 * grant types, response types and redirect URIs. Tokens and the per-client link records all hold
 * Client_ID next to a ClientDto reference. The grant-type and response-type links also point into
 * lookup classes keyed by an integer ID. ClientDto exposes grant and response types but no
 * redirect URI list, so a RedirectUriDto reaches its client only from its own side.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.OAuth2.Dto
{
    public class AccessTokenDto
    {
        public long AccessToken_ID { get; set; }

        public int Client_ID { get; set; }

        /// <summary>
        /// The token value is raw bytes rather than text, and no encoding or length is fixed here.
        /// </summary>
        public byte[] AccessToken1 { get; set; }

        /// <summary>
        /// Nothing here sets or checks DateTime.Kind, so callers decide whether the stored value is
        /// really UTC.
        /// </summary>
        public DateTime ExpirationTimeUTC { get; set; }

        public string UserId { get; set; }

        public int AuthMode { get; set; }

        public string Scope { get; set; }

        public string Password { get; set; }

        public virtual ClientDto Client { get; set; }
    }

    public class ClientDto
    {
        public int Client_ID { get; set; }

        public string Client1 { get; set; }

        public string Secret { get; set; }

        /// <summary>
        /// Left null unless assigned, like the ResponseTypes list below.
        /// </summary>
        public virtual List<GrantTypeDto> GrantTypes { get; set; }

        public virtual List<ResponseTypeDto> ResponseTypes { get; set; }
    }

    public class GrantTypeDto
    {
        public int GrantType_ID { get; set; }

        public int Client_ID { get; set; }

        public int OAuth2GrantType_ID { get; set; }

        public virtual ClientDto Client { get; set; }

        public virtual OAuth2GrantTypesDto OAuth2GrantTypes { get; set; }
    }

    public class OAuth2GrantTypesDto
    {
        public int OAuth2GrantType_ID { get; set; }

        public string OAuth2GrantType { get; set; }
    }

    public class OAuth2ResponseTypesDto
    {
        public int OAuth2ResponseType_ID { get; set; }

        public string OAuth2ResponseType { get; set; }
    }

    public class RedirectUriDto
    {
        public int RedirectUri_ID { get; set; }

        public int Client_ID { get; set; }

        public string RedirectUri1 { get; set; }

        public virtual ClientDto Client { get; set; }
    }

    public class RefreshTokenDto
    {
        public long RefreshToken_ID { get; set; }

        public int Client_ID { get; set; }

        /// <summary>
        /// Mirrors AccessTokenDto field for field, apart from the names of the ID and the token
        /// bytes.
        /// </summary>
        public byte[] RefreshToken1 { get; set; }

        public DateTime ExpirationTimeUTC { get; set; }

        public string UserId { get; set; }

        public int AuthMode { get; set; }

        public string Scope { get; set; }

        public string Password { get; set; }

        public virtual ClientDto Client { get; set; }
    }

    public class ResponseTypeDto
    {
        public int ResponseType_ID { get; set; }

        public int Client_ID { get; set; }

        public int OAuth2ResponseType_ID { get; set; }

        public virtual ClientDto Client { get; set; }

        public virtual OAuth2ResponseTypesDto OAuth2ResponseTypes { get; set; }
    }
}
