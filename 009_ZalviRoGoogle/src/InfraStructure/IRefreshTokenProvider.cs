using System;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Stores and retrieves refresh tokens, keyed by URL.
    /// </summary>
    public interface IRefreshTokenProvider
    {
        SecureString GetRefreshToken(Uri url);

        /// <summary>
        /// For provider that need it , this is the way to store the token
        /// </summary>
        /// <param name="refreshToken">might be null</param>
        void SetRefreshToken(Uri url, SecureString refreshToken);
    }

    public interface IRefreshTokenProvider2 : IRefreshTokenProvider
    {
        /// <summary>
        /// Writes the token for the account identified by SID rather than for the current user.
        /// </summary>
        void SetRefreshToken(Uri url, SecureString refreshToken, string SID);
    }
}
