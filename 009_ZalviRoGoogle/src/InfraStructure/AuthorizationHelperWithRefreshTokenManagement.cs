/*
 * Pairs an inner authorization-code provider with an IRefreshTokenProvider that stores refresh
 * tokens. Code requests are forwarded unchanged to the inner provider, while refresh-token reads
 * and writes go to the store. Depending on the constructor, the store is built from a registry
 * path, taken as given, or wrapped around a fixed in-memory token. The static helpers build a
 * throwaway instance over a registry path with no inner provider, which they use only to read, set
 * or delete tokens.
 */
using System;
using System.Security;
using ZalviRo.Google.BigQuery.InfraStructure;


namespace ZalviRo.Google.InfraStructure
{
    public class AuthorizationHelperWithRefreshTokenManagement : IAuthorizationCodeProvider, IAuthorizationHelper
    {

        IRefreshTokenProvider refreshTokenProvider;

        public IAuthorizationCodeProvider InnerAuthorizationCodeProvider { get; private set; }

       
        public AuthorizationHelperWithRefreshTokenManagement(IAuthorizationCodeProvider authorizationCodeProvider, string regKeySubPath, string baseRegistryPath = null)
        {
            // Tokens are kept under the given registry sub-path, and baseRegistryPath is passed
            // through as is, even when it is null.
            refreshTokenProvider = new RefreshTokenRegistryProvider(regKeySubPath, baseRegistryPath);
            InnerAuthorizationCodeProvider = authorizationCodeProvider;
        }
      
        public AuthorizationHelperWithRefreshTokenManagement(IAuthorizationCodeProvider authorizationCodeProvider, IRefreshTokenProvider refreshTokenProvider)
        {
            this.refreshTokenProvider = refreshTokenProvider;
            InnerAuthorizationCodeProvider = authorizationCodeProvider;
        }
      

        public AuthorizationHelperWithRefreshTokenManagement(IAuthorizationCodeProvider authorizationCodeProvider, SecureString refreshToken)
        {
            // The in-memory store is built with updateRefreshToken false, so it keeps the given
            // token. Its SetRefreshToken throws NotSupportedException unless its DontThrowOnSave
            // is set, so NotifyRefreshTokenChanged on this instance throws by default.
            refreshTokenProvider = new RefreshTokenProvider(refreshToken,false);
            InnerAuthorizationCodeProvider = authorizationCodeProvider;
        }

        public virtual SecureString GetAuthorization(Uri url, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser)
        {
            // This needs an inner provider. Instances built by the static helpers have none.
            return InnerAuthorizationCodeProvider.GetAuthorization(url, iAskAuthorizationCodeToUser);
        }




        public virtual SecureString GetRefreshToken(Uri url)
        {
            return getRefreshToken(url);
        }

        public virtual void NotifyRefreshTokenChanged(Uri url, SecureString refreshToken)
        {
            setRefreshToken(url, refreshToken);
        }

        /// <summary>
        /// With a null SID, only the plain SetRefreshToken of the store is called, with a null URL.
        /// </summary>
        public void SetRefreshToken(SecureString refreshToken, string SID = null)
        {
            setRefreshToken(null, refreshToken, SID);
        }

        public void DeleteRefreshToken(string SID = null)
        {
            setRefreshToken(null, null, SID);
        }

        public static void StaticSetRefreshToken(string regKeySubPath, SecureString refreshToken, string baseRegistryPath = null, string SID = null)
        {
            AuthorizationHelperWithRefreshTokenManagement hlpr = new AuthorizationHelperWithRefreshTokenManagement(null, regKeySubPath, baseRegistryPath);
            hlpr.setRefreshToken(null, refreshToken, SID);
        }

        public static void StaticDeleteRefreshToken(string regKeySubPath, string baseRegistryPath = null, string SID = null)
        {
            AuthorizationHelperWithRefreshTokenManagement hlpr = new AuthorizationHelperWithRefreshTokenManagement(null, regKeySubPath, baseRegistryPath);
            hlpr.setRefreshToken(null, null, SID);
        }
        /// <summary>
        /// Reads the token through a new registry-backed instance, with a null URL.
        /// </summary>
        public static SecureString GetRefreshToken(string regKeySubPath, string baseRegistryPath = null)
        {
            AuthorizationHelperWithRefreshTokenManagement hlpr = new AuthorizationHelperWithRefreshTokenManagement(null, regKeySubPath, baseRegistryPath);
            return hlpr.getRefreshToken(null);
        }

        /// <summary>
        /// A non-null SID requires a store that implements IRefreshTokenProvider2, otherwise this
        /// throws before writing anything. The token is then written for that SID and afterwards
        /// also through the plain SetRefreshToken, so both calls change the store. A null
        /// refreshToken makes both calls set null.
        /// </summary>
        private void setRefreshToken(Uri url, SecureString refreshToken, string SID = null)
        {
            if (SID != null)
            {
                IRefreshTokenProvider2 iRefreshTokenProvider2 = refreshTokenProvider as IRefreshTokenProvider2;
                if (iRefreshTokenProvider2 == null)
                {
                    throw new Exception("Can't set refresh token for a non null SID because the current provider is not an IRefreshTokenProvider2");
                }
                iRefreshTokenProvider2.SetRefreshToken(url, refreshToken, SID);
            }
            refreshTokenProvider.SetRefreshToken(url, refreshToken);
        }

        private SecureString getRefreshToken(Uri url)
        {
            return refreshTokenProvider.GetRefreshToken(url);
        }

       
    }
}
