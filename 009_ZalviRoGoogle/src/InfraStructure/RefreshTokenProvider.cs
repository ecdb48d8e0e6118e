/*
 * Holds one refresh token in memory behind a lock on the instance. Reads return the token given at
 * construction or the one last stored. Writes replace it only when updateRefreshToken was true.
 * After that they throw NotSupportedException unless DontThrowOnSave is set, so by default every
 * save throws, even one that replaced the token.
 */
using System;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    public class RefreshTokenProvider :  IRefreshTokenProvider
    {
        bool _updateRefreshToken;
       

        /// <summary>
        /// false by default
        /// </summary>
        public bool DontThrowOnSave { get; set; }

        public SecureString RefreshToken
        {
            get;
            private set;
        }
        public RefreshTokenProvider(SecureString refreshToken, bool updateRefreshToken=false)
        {
            RefreshToken = refreshToken;
            this._updateRefreshToken = updateRefreshToken;
        }
        public SecureString GetRefreshToken(Uri url)
        {
            lock(this) 
            {
                return RefreshToken;
            }
        }

        public void SetRefreshToken(Uri url, SecureString refreshToken)
        {
            lock (this)
            {
                if (_updateRefreshToken)
                {
                    RefreshToken = refreshToken;
                }
                if (!DontThrowOnSave)
                {
                    throw new NotSupportedException();
                }
            }
        }
    }
}
