using System;
using System.Collections.Generic;
using System.Security;

using ZalviRo.OAuth2.Common.Messages.Requests;
using ZalviRo.OAuth2.Dto.CnDBAI;

using ZalviRo.OAuth2.Bll.Exceptions;

namespace ZalviRo.OAuth2.Bll
{
    /// <summary>
    /// Represents an interface to work as ZalviRo's RENRINO OAuth2 BLL service methods.
    /// </summary>
    public interface ICnDBAIOAuth2Bll
    {
        /// <summary>
        /// Verifies if the supplied parameters of the Authorization request of a ZalviRo's RENRINO client are valid.
        /// </summary>
        /// <param name="request">The request object sent by the client.</param>
        /// <param name="throwOnError">Indicates whether to throw a BllException (or not) if there is an error.</param>
        /// <returns><see cref="ZalviRo.OAuth2.Bll.Exceptions.BllErrorCode"/> with the verification status when throws are disabled.</returns>
        BllErrorCode VerifyCnDBAIOAuth2AuthRequestParams(AuthorizeRequest request, bool throwOnError = true);

        /// <summary>
        /// Verifies if the javascript origin of request comes from a trusted javascript origin
        /// for a client identifier.
        /// </summary>
        /// <param name="clientID">The reference number of the client.</param>
        /// <param name="origin">The javascript origin.</param>
        /// <param name="throwOnError">Indicates whether to throw a BllException (or not) if there is an error.</param>
        /// <returns><see cref="ZalviRo.OAuth2.Bll.Exceptions.BllErrorCode"/> with the verification status when throws are disabled.</returns>
        BllErrorCode VerifyCnDBAIOAuth2JavascriptOrigin(string clientID, string origin, bool throwOnError = true);

        /// <summary>
        /// Gets all RENRINO Client IDs.
        /// </summary>
        /// <returns>A list of all RENRINO's Client IDs.</returns>
        List<OAuth2_ClientDto> GetAllClientIDs();

        /// <summary>
        /// Removes a RENRINO Client ID.
        /// </summary>
        /// <param name="clientID">The RENRINO Client ID to remove.</param>
        void DeleteClientID(string clientID);

        /// <summary>
        /// Adds a new RENRINO Client ID.
        /// </summary>
        /// <param name="clientID">The RENRINO Client ID.</param>
        /// <param name="clientName">The name of the client who owns this (public and not so secret) key.</param>
        /// <param name="secret">The secret associated to the public Client ID.</param>
        /// <param name="creationDate">The creation date.</param>
        /// <param name="redirectUris">A list of redirection URIs allowed for its use.</param>
        /// <param name="javascriptOrigins">A list of javascript origins allowed for its use.</param>
        void AddNewClientID(string clientID, string clientName, string secret, DateTime creationDate, List<String> redirectUris, List<String> javascriptOrigins);

        /// <summary>
        /// Updates a RENRINO Client ID.
        /// </summary>
        /// <param name="clientID">The RENRINO Client ID.</param>
        /// <param name="clientName">The client who owns this key.</param>
        /// <param name="redirectUris">A list of redirection URIs allowed for its use.</param>
        /// <param name="javascriptOrigins">A list of javascript origins allowed for its use.</param>
        void UpdateClientID(string clientID, string clientName, List<String> redirectUris, List<String> javascriptOrigins);

        /// <summary>
        /// Adds a new grant type to the specified RENRINO Client ID.
        /// </summary>
        /// <param name="clientID">The RENRINO Client ID.</param>
        /// <param name="grantType">The grant type - RENRINO only allows authorization code.</param>
        void AllowClientGrantType(string clientID, string grantType);

        /// <summary>
        /// Adds a new response type to the specified RENRINO Client ID.
        /// </summary>
        /// <param name="clientID">The RENRINO Client ID.</param>
        /// <param name="responseType">The response type - RENRINO only allows "code" and "Code" response types.</param>
        void AllowClientResponseType(string clientID, string responseType);

        /// <summary>
        /// Gets a new RENRINO Client ID.
        /// </summary>
        /// <returns>A new RENRINO Client ID; null if none could be generated.</returns>
        string GetNewOAuth2RENRINOClientID();

        /// <summary>
        /// Gets a new secret for a RENRINO Client ID.
        /// </summary>
        /// <returns>A new secret to use with a RENRINO Client ID; null if none could be generated.</returns>
        string GetNewOAuth2RENRINOClientSecret();
    }
}
