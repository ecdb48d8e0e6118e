/*
 * Builds and caches a BigqueryService that authenticates as a service account through the OAuth2
 * assertion flow, signing with a certificate from the given provider. GetBigQuery returns the
 * cached service until its access token expired more than three minutes earlier. At that point the
 * service, authenticator and client are discarded and built again.
 */
using System;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using Google.Apis.Bigquery.v2;
using Google.Apis.Services;
using Google.Apis.Util;
using ZalviRo.Google.BigQuery.InfraStructure;
using DotNetOpenAuth.OAuth2;

namespace ZalviRo.Google.BigQuery
{
    internal class BigqueryServiceProviderWithCertificate : IBigqueryServiceProvider, IDisposable
    {
        private string serviceAccountEmail;
        private IX509CertificateProvider x509CertificateProvider;
        //
        private AssertionFlowClient provider;
        private OAuth2Authenticator<AssertionFlowClient> auth;
        private BigqueryService bq;

        public string ApplicationName { get; set; }

        public BigqueryServiceProviderWithCertificate(string serviceAccountEmail, IX509CertificateProvider x509CertificateProvider)
        {
            this.serviceAccountEmail = serviceAccountEmail;
            this.x509CertificateProvider = x509CertificateProvider;
            //
            this.ApplicationName = "ZalviRo Bigquery Client";
        }


        public BigqueryService GetBigQuery()
        {
            // With no token state yet there is nothing to check, and the cached service is kept.
            if (this.bq != null && this.auth != null && this.auth.State != null)
            {
                // grant refresh some minutes time to work
                var dtMaxValid = DateTime.UtcNow.AddMinutes(-3.0);

                // Example: a token that expires at 10:00 keeps the service at 10:02, but at 10:03
                // dtMaxValid reaches the expiration and everything is rebuilt.
                if(dtMaxValid >= this.auth.State.AccessTokenExpirationUtc)
                {
                    // this will reauth using credentials with all costs (usage limits)
                    this.bq.Dispose();
                    this.bq = null;

                    this.auth = null;
                    this.provider = null;

                }
            }

            if (this.bq == null)
            {
                // The certificate is fetched again each time the service is rebuilt.
                var cert = this.x509CertificateProvider.GetCertificate();
                // Create the authenticator.
                this.provider = new AssertionFlowClient(GoogleAuthenticationServer.Description, cert)
                {
                    ServiceAccountId = this.serviceAccountEmail,
                    Scope = BigqueryService.Scope.Bigquery
                };
                // AssertionFlowClient.GetState fetches the token state for the authenticator.
                this.auth = new OAuth2Authenticator<AssertionFlowClient>(provider, AssertionFlowClient.GetState);

                // Create the service.
                this.bq = new BigqueryService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = auth,
                    ApplicationName = ApplicationName,
                });
                this.bq.HttpClient.Timeout = new TimeSpan(1, 10, 0); // 1 h 10 minutes
            }
            return this.bq;
        }

        /// <summary>
        /// Only the service is released; a later GetBigQuery call builds a new one.
        /// </summary>
        public void Dispose()
        {

            if (this.bq != null)
            {
                this.bq.Dispose();
                this.bq = null;
            }
        }
    }
}
