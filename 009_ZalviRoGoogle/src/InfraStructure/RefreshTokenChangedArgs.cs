/*
 * Carries the new refresh token raised by OnRefreshTokenChanged.
 */
using System;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    public class RefreshTokenChangedArgs : EventArgs
    {
        public SecureString RefreshToken
        {
            get;
            set;
        }
    }
}
