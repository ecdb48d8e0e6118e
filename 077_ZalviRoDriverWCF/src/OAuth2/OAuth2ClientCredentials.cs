/*
 * WCF data contract describing an OAuth2 client: its name, ID, secret, creation date, and the
 * lists of authorized redirect URIs and JavaScript origins.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.OAuth2
{
    /// <summary>
    /// Dto for Client_Credentials
    /// </summary>
    [DataContract]
    public struct OAuth2ClientCredentials
    {
        [DataMember] 
        public String Name;

        [DataMember]
        public String ClientID;

        [DataMember]
        public String Secret;

        [DataMember]
        public DateTime CreationDate;

        [DataMember]
        public List<String> AuthorizedRedirectURIs;

        [DataMember]
        public List<String> AuthorizedJSOrigins;
    }
}
