using System;
using System.Runtime.Serialization;
using System.Security;

namespace ZalviRo.Driver.WCF.OAuth2
{
    /// <summary>
    /// Used to return authorized user Data from authentification
    /// </summary>
    [DataContract]
    public struct OAuth2AuthUserData
    {
        /// <summary>
        /// Authorization code initial creation
        /// </summary>
        [DataMember]
        public DateTime CreationTimeUtc;

        /// <summary>
        /// authorized user id
        /// </summary>
        [DataMember]
        public string UserId;

        /// <summary>
        /// authorized user password
        /// </summary>
        [DataMember]
        public SecureString Password;

        /// <summary>
        /// ClientId used initially by client 
        /// </summary>
        [DataMember]
        public string ClientId;

        /// <summary>
        /// Grant_type used to retrieve authotization - used with CodeChallenge Pkce
        /// </summary>
        [DataMember]
        public String TokenType;

        /// <summary>
        /// Token to identify user's AccessToken code
        /// </summary>  
        [DataMember]
        public String AccessToken;

        /// <summary>
        /// Refresh token
        /// </summary>
        [DataMember]
        public SecureString RefreshToken;

        /// <summary>
        /// Access Scope
        /// </summary>
        [DataMember]
        public String Scope;

        /// <summary>
        /// Date of expiration of AccessToken
        /// </summary>
        [DataMember]
        public DateTime _expirationTimeUtc;

        /// <summary>
        /// Token lifetime in seconds as sent to the client; for example, 3600 means one hour.
        /// Nothing here keeps it in step with _expirationTimeUtc, so set both together.
        /// </summary>
        [DataMember]
        public Int32 ExpiresIn;

        /// <summary>
        /// identity Token
        /// </summary>        
        [DataMember]
        public String IdToken;
    }
}
