using ZalviRo.OAuth2.Common;
using ZalviRo.OAuth2.Dto;
using ZalviRo.Secure.UserManagement;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.OAuth2
{
    /// <summary>
    /// OAuth2Module to ZalviRoServer implementation
    /// </summary>
    [ServiceContract]
    public interface IOAuth2Module
    {
        /// <summary>
        /// Do a complete verification of parameters received on authorization endpoint
        /// </summary>
        /// <param name="authRequest">Description of param received on request</param>
        /// <returns>Request authenticated or Error Details for OAuth2 use</returns>
        [OperationContract]
        OAuth2AuthRequestData VerifyAuthorizationRequestParameters( OAuth2AuthRequest authRequest );

        /// <summary>
        /// - Retrieve request data
        /// - Authorized user with his password
        /// - return code for user and errors
        /// </summary>
        /// <param name="authRequestData"></param>
        /// <returns></returns>
        [OperationContract]
        OAuth2AuthUserData AuthorizeAfterLogin( OAuth2AuthRequestData authRequestData );

        /// <summary>
        /// Verify origin with ClientID
        /// </summary>
        /// <param name="clientID"></param>
        /// <param name="origin"></param>
        [OperationContract]
        void VerifyJavascriptOrigin( string clientID, string origin );

        /// <summary>
        /// Call this to get all client with full description in readable storage
        /// </summary>
        /// <returns>plain text data for OAuth2 clients</returns>
        [OperationContract]
        List<OAuth2ClientCredentials> GetClientsDescriptions();

        /// <summary>
        /// Call this method to delete one clientid and removing accesses granted
        /// </summary>
        /// <param name="clientID">client id string to delete</param>
        [OperationContract]
        void DeleteClientID( string clientID );

        /// <summary>
        /// Call this method to add a new clientID with all secrets and info
        /// </summary>
        /// <param name="clientCredentials"></param>
        [OperationContract]
        void AddNewClientID( OAuth2ClientCredentials clientCredentials );

        /// <summary>
        /// Call this method to update the clientID with all secrets and infos
        /// </summary>
        /// <param name="clientID">clientID used to identify the record using Index</param>
        /// <param name="clientCredentials">new client credentials</param>
        [OperationContract]
        void UpdateClientID( string clientID, OAuth2ClientCredentials clientCredentials );

        /// <summary>
        /// Method to call when ExchangeDDIforClientId is used, undocumented command 
        /// to return quickly a ClientID that will return id_token with all userinfo
        /// (email,name, ...) instead of just the email
        /// </summary>
        [OperationContract]
        void CreateOAuth2ClientIDForSSD();
    }
}
