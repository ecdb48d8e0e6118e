/*
 * Supports the authorization-code flow for BigQuery: it builds the consent URL for a client ID,
 * exchanges a user-supplied code for a refresh token, and lists projects with a refresh token the
 * caller already holds. Each method builds a new service through BQServiceProvider and keeps no
 * state, so the caller must keep the token that GenerateRefreshToken returns and pass it to
 * GetProjects.
 */
using ZalviRo.DVWeb.Google.BigQuery.Interfaces;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.InfraStructure;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;
using ZalviRo.Core.Strings;

using System;
using System.Data;
using System.Security;

namespace ZalviRo.Google.BigQuery.DVWeb
{
    /// <summary>
    /// A Helper class to allow to create a refresh token for Google BigQuery.
    /// </summary>
    public class RefreshTokenHelper : IRefreshTokenHelper
    {
        public RefreshTokenHelper()
        {

        }

        public Uri GetAuthorizationRequestUrlFromClientID(string clientId)
        {
            return BQServiceProvider.BuildAuthorizationRequestUri(clientId);
        }

        public SecureString GenerateRefreshToken(string clientId, SecureString secret, string code)
        {
            var askUserCode = new ProvideAuthorizationCodeWithPredefinedCode(code.ToSecureString());
            var bqservice = BQServiceProvider.GetBQService(null, clientId, secret, askUserCode, null, null);
            var provider = bqservice.BigqueryServiceProvider as IBigqueryServiceProviderWithAuthorizationCode;
            // Only the side effect of this call matters: the table is discarded, and RefreshToken
            // is read afterwards.
            bqservice.GetProjects(1);
            if(provider.RefreshToken == null)
            {
                throw new Exception("The refresh token was not found.");
            }
            return provider.RefreshToken;
        }

        public DataTable GetProjects(string clientId, SecureString secret, SecureString refreshToken)
        {
            var authcode = new AuthorizationHelper(refreshToken);
            var bqservice = BQServiceProvider.GetBQService(null, clientId, secret, null, authcode, null);
            // Passing int.MaxValue puts no limit on how many projects are returned.
            return bqservice.GetProjects(int.MaxValue);
        }
    }
}
