using System;
using System.Security;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    //
    // Summary:
    //     A provider for refresh tokens. Each instance of this interface is responsible
    //     for providing a refresh token for one installed application. It must handle the
    //     details of actually saving or retrieving refresh tokens in an inmplementation-specific
    //     way.
    public interface IAuthorizationHelper : IAuthorizationCodeProvider
    {
        /// <summary>
        /// Looks up a stored refresh token for the given endpoint.
        /// </summary>
        SecureString GetRefreshToken(Uri url);
        /// <summary>
        /// Called after a new refresh token is issued so the helper can persist it for that url.
        /// </summary>
        void NotifyRefreshTokenChanged(Uri url, SecureString refreshToken);
    }
}
