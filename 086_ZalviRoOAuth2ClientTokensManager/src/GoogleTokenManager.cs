/*
 * Supplies the Google details for the shared TokenManager flow: appSettings-overridable endpoints,
 * mail and drive scopes, and the mail server. The Build methods ignore tenantId, and the
 * device-authorization methods throw NotSupportedException. IsClientSecretRequired returns true
 * for every response, and GetScopeSynonyms lets the two spellings of the email scope count as one.
 */
using System;
using System.Linq;
using ZalviRo.OAuth2.Client.Common;
using Newtonsoft.Json;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    public class GoogleTokenManager : TokenManager
    {
        #region Public Properties

        // https://developers.google.com/identity/protocols/oauth2/native-app
        static public string GoogleAuthorizeEndpoint = global::System.Configuration.ConfigurationManager.AppSettings["GoogleAuthorizeEndpoint"] ?? "https://accounts.google.com/o/oauth2/auth";
        static public string GoogleTokenEndpoint = global::System.Configuration.ConfigurationManager.AppSettings["GoogleTokenEndpoint"] ?? "https://oauth2.googleapis.com/token";
         // Scopes For Google
        public static readonly string MailScopes = "openid https://www.googleapis.com/auth/userinfo.email https://mail.google.com/";
        public static readonly string MailServer = "smtp.gmail.com";
        public static readonly string DriveScopes = "email openid https://www.googleapis.com/auth/drive";
        // https://developers.google.com/identity/protocols/oauth2/openid-connect
        static readonly string[] _driveScopeSynonyms = new string[] { "email", "https://www.googleapis.com/auth/userinfo.email" };

        /// <summary>
        /// Each inner array is a group of equivalent scopes; GetScopeSynonyms returns the first
        /// group that contains the given scope.
        /// </summary>
        static readonly string[][] _scopesSynonyms = new string[][]
        {
            _driveScopeSynonyms,
        };
        #endregion

        public GoogleTokenManager()
        {
        }

        public override OAuth2ProviderType GetOAuth2ProviderType()
        {
            return OAuth2ProviderType.Google;
        }

        #region Public Methods

        public override string GetAuthorizeEndpoint()
        {
            return GoogleAuthorizeEndpoint;
        }

        public override string GetDeviceAuthorizeEndpoint()
        {
            throw new NotSupportedException();
        }

        public override string GetTokenEndpoint()
        {
            return GoogleTokenEndpoint;
        }

        public override string BuildAuthorizeEndpoint(string tenantId)
        {
            return GetAuthorizeEndpoint();
        }

        public override string BuildDeviceAuthorizeEndpoint(string tenantId)
        {
            return GetDeviceAuthorizeEndpoint();
        }

        public override string BuildTokenEndpoint(string tenantId)
        {
            return GetTokenEndpoint();
        }

        public override string GetMailScopes()
        {
            return MailScopes;
        }

        public override string GetMailServer()
        {
            return MailServer;
        }

        public override string GetDriveScopes()
        {
            return DriveScopes;
        }

        #endregion

        /// <summary>
        /// Ignores the response and returns true.
        /// </summary>
        protected override bool IsClientSecretRequired(string tokenResponse)
        {
            return true;
        }

        protected override string[] GetScopeSynonyms(string scope)
        {
            foreach (var scopeSynonyms in _scopesSynonyms)
            {
                if (scopeSynonyms.Any(x => x == scope))
                {
                    return scopeSynonyms;
                }
            }
            return new string[] { scope };
        }
    }
}
