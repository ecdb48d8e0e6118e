/*
 * Plain data classes with no behaviour of their own, describing a registered client and its
 * allowed grant types, response types, redirect URIs and JavaScript origins. Each child record
 * refers to its client twice: by the integer Client_ID and by a navigation reference. The
 * grant-type and response-type link classes also join a client to a lookup entry by that entry's
 * integer ID.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.OAuth2.Dto.CnDBAI
{
    public class OAuth2_JSOriginDto
    {
        public int JSOrigin_ID { get; set; }

        public int Client_ID { get; set; }

        public string JSOrigin { get; set; }

        /// <summary>
        /// Nothing keeps this reference in step with Client_ID, and either can be set without the
        /// other.
        /// </summary>
        public virtual OAuth2_ClientDto OAuth2_Clients { get; set; }
    }

    public class OAuth2_RedirectUriDto
    {
        public int RedirectUri_ID { get; set; }

        public int Client_ID { get; set; }

        public string RedirectUri { get; set; }

        public virtual OAuth2_ClientDto OAuth2_Clients { get; set; }
    }

    public class OAuth2_ClientDto
    {
        public int Client_ID { get; set; }

        public string Client { get; set; }

        public string Secret { get; set; }

        public string Name { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// None of the collection properties has an initializer, so they stay null until assigned
        /// and readers must allow for that.
        /// </summary>
        public virtual List<OAuth2_ClientGrantTypeDto> OAuth2_ClientsGrantTypes { get; set; }

        public virtual List<OAuth2_ClientResponseTypeDto> OAuth2_ClientsResponseTypes { get; set; }

        public virtual List<OAuth2_RedirectUriDto> OAuth2_RedirectUris { get; set; }

        public virtual List<OAuth2_JSOriginDto> OAuth2_JSOrigins { get; set; }
    }

    public class OAuth2_ClientGrantTypeDto
    {
        public int ClientGrantType_ID { get; set; }

        public int Client_ID { get; set; }

        public int OAuth2GrantType_ID { get; set; }

        public virtual OAuth2_ClientDto OAuth2_Clients { get; set; }

        /// <summary>
        /// Pairs with OAuth2GrantType_ID above, which holds the same lookup key as a plain number.
        /// </summary>
        public virtual OAuth2_GrantTypesDto OAuth2_GrantTypes { get; set; }
    }

    public class OAuth2_ClientResponseTypeDto
    {
        public int ClientResponseType_ID { get; set; }

        public int Client_ID { get; set; }

        public int OAuth2ResponseType_ID { get; set; }

        public virtual OAuth2_ClientDto OAuth2_Clients { get; set; }

        public virtual OAuth2_ResponseTypesDto OAuth2_ResponseTypes { get; set; }
    }

    public class OAuth2_ResponseTypesDto
    {
        public int OAuth2ResponseType_ID { get; set; }

        public string OAuth2ResponseType { get; set; }
    }

    public class OAuth2_GrantTypesDto
    {
        public int OAuth2GrantType_ID { get; set; }

        public string OAuth2GrantType { get; set; }
    }
}
