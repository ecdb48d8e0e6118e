using Google.Apis.Authentication.OAuth2;
using System;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Intended to allow mutualisation of (hardware) USB tokens, or auto saved Token....
    /// </summary>
    public interface IAuthorizationCodeProvider
    {
        /// <summary>
        /// Intended to allow mutualisation of (hardware) USB tokens, or auto saved Token....
        /// </summary>
        /// <param name="iAskAuthorizationCodeToUser">intended to expose a way to enter a copied token</param>
        /// <returns>intended to be the provider of the token that Google know every individual is having, most unlikely to belong to device.</returns>
        SecureString GetAuthorization(Uri url, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser);
    }

    /// <summary>
    /// Adds refresh-token storage and retrieval, keyed by URL, on top of the authorization code
    /// provider.
    /// </summary>
    public interface IAuthorizationHelper : IAuthorizationCodeProvider
    {
        /// <summary>
        /// Same as Refresh method for storing token.
        /// </summary>
        void NotifyRefreshTokenChanged(Uri url, SecureString refreshToken);

        /// <summary>
        /// Returns the refresh token stored for the given URL.
        /// </summary>
        SecureString GetRefreshToken(Uri url);
    }
}
