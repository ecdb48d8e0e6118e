/*
 * Extends the service provider with the OAuth authorization-code flow: an
 * IAuthorizationCodeProvider to obtain codes, the current refresh token as a SecureString, and an
 * event raised when that token changes.
 */
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using ZalviRo.Google.BigQuery.InfraStructure;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Bigquery.v2;
using Google.Apis.Services;

namespace ZalviRo.Google.BigQuery
{
    public interface IBigqueryServiceProviderWithAuthorizationCode : IBigqueryServiceProvider
    {
        IAuthorizationCodeProvider AuthorizationCodeProvider { get; }
        SecureString RefreshToken { get; }
        event EventHandler<RefreshTokenChangedArgs> OnRefreshTokenChanged;
    }
}
