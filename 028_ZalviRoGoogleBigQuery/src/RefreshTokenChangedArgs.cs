/*
 * Event data that carries a refresh token held in a SecureString.
 */
using System;
using System.Security;

namespace ZalviRo.Google.BigQuery
{
    public class RefreshTokenChangedArgs : EventArgs
    {
        public SecureString RefreshToken { get; set; }
    }
}
