/*
 * Keeps a single refresh token in memory and inherits code requests from
 * AuthorizationCodeProvider. GetRefreshToken returns that token whatever URL is passed, and
 * NotifyRefreshTokenChanged replaces it, including with null.
 */
using System;
using System.Security;
using ZalviRo.Google.BigQuery.InfraStructure;

namespace ZalviRo.Google.InfraStructure
{
    public class AuthorizationHelper : AuthorizationCodeProvider, IAuthorizationHelper
    {
        public SecureString RefreshToken
        {
            get;
            set;
        }

        public AuthorizationHelper() : this(null)
        {
        }

        public AuthorizationHelper(SecureString refreshToken)
        {
            RefreshToken = refreshToken;
        }


        public virtual SecureString GetRefreshToken(Uri url)
        {
            return RefreshToken;
        }

        public virtual void NotifyRefreshTokenChanged(Uri url, SecureString refreshToken)
        {
            RefreshToken=refreshToken;
        }
    }
}
