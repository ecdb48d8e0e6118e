/*
 * Gets and sets a refresh token per URL as a SecureString; SID is optional.
 */
using System;
using System.Security;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    public interface IRefreshTokenProvider
    {
        SecureString GetRefreshToken(Uri url);
        void SetRefreshToken(Uri url, SecureString refreshToken, string SID = null);
    }
}
