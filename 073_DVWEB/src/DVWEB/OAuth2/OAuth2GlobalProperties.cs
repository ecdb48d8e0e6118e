/*
 * Supplies the OAuth2/OpenID Connect settings behind IOAuth2GlobalProperties by reading an
 * application setting on every property access, with a built-in constant as fallback. Boolean
 * settings go through bool.Parse, so any value other than "true" or "false" (case ignored) throws
 * when the property is read. The only state kept between calls is the flow-data cache, a static
 * instance shared by every instance of the class. ClientSecret and JwtCertificateFilePath both
 * depend on TokenEndpointNeedsClientSecretInPKCEMode and return null when it is false.
 */
using System;
using System.Security.Cryptography;
using DVBLL.OAuth2.OAuth2FlowData;
using DVBLL.OAuth2;
using ZalviroHelpers = ZalviRo.Core;
using ZalviRo.Core.Strings;

namespace DVWEB.oauth2
{
    internal class OAuth2GlobalProperties : DVBLL.OAuth2.IOAuth2GlobalProperties
    {
        private const string DefaultOAuth2Enabled = "false";
        private const string OAuth2DefaultAuthUri = "http://192.168.1.13:8080/auth/realms/myrealm/protocol/openid-connect/auth";
        private const string OAuth2DefaultScope = "openid profile";
        private const string OAuth2DefaultApiUri = "http://192.168.1.13:8080/auth/realms/myrealm/protocol/openid-connect";
        private const string OAuth2DefaultClient_ID = "myclient";
        private const string OAuth2DefaultPKCE = "true";
        private const string OAuth2DefaultReturn_urlPKCE = "https://localhost/dvweb/Authentication/OAuth2AuthorizedByCodePKCE.aspx";
        private const string OAuth2DefaultReturn_url = "https://localhost/WebFormsTestSite/Authentication/OAuth2Authenticated.aspx";
        private const string OAuth2DefaultUserInfoUri = "/userinfo";
        private const string OAuth2DefaultRequiresPostForApiCalls = "false";
        private const string OAuth2DefaultRequiresBearerInAuthorizationHeader = "true";
        private const string OAuth2DefaultTokenUri = "http://192.168.1.13:8080/auth/realms/myrealm/protocol/openid-connect/token";
        private const string OAuth2DefaultTokenEndpointRequiresSlashAtTheEndOfRedirectUriForRootUris = "false";
        private const string OAuth2DefaultTokenEndpointNeedsClientSecretInPKCEMode = "true";
        private const string OAuth2DefaultClientSecret = "secret";
        private const string OAuth2DefaultJwtCertificateFilePath = "C:\\ProgramData\\AlreTia\\RENRINO\\OIDC.cert";

        /// <summary>
        /// Static, so all requests and all instances share one flow-data cache for the
        /// application's lifetime.
        /// </summary>
        private static OAuth2FlowDataCache _oAuth2FlowDataCache = new OAuth2FlowDataCache();

        public OAuth2FlowDataCache OAuth2FlowDataCache { get { return _oAuth2FlowDataCache; } }
        /// <summary>
        /// Read and parsed on each access rather than cached, so every caller sees the current
        /// setting value.
        /// </summary>
        public bool Enabled { get { return bool.Parse(Global.GetAppSettingValue("oauth2_enabled", DefaultOAuth2Enabled)); } }
        public string AuthUri { get { return Global.GetAppSettingValue("oauth2_authuri", OAuth2DefaultAuthUri); } }
        public string Scope { get { return Global.GetAppSettingValue("oauth2_scope", OAuth2DefaultScope); } }
        public string ApiUri { get { return Global.GetAppSettingValue("oauth2_apiuri", OAuth2DefaultApiUri); } }
        public string Client_ID { get { return Global.GetAppSettingValue("oauth2_client_id", OAuth2DefaultClient_ID); } }
        public bool PKCE { get { return bool.Parse(Global.GetAppSettingValue("oauth2_PKCE", OAuth2DefaultPKCE)); } }
        public string Return_urlPKCE { get { return Global.GetAppSettingValue("oauth2_redirectUrlPKCE", OAuth2DefaultReturn_urlPKCE); } }
        public string Return_url { get { return Global.GetAppSettingValue("oauth2_redirectUrl", OAuth2DefaultReturn_url); } }
        public string UserInfoUri { get { return Global.GetAppSettingValue("oauth2_userinfo_api", OAuth2DefaultUserInfoUri); } }
        public bool RequiresPostForApiCalls { get { return bool.Parse(Global.GetAppSettingValue("oauth2_requiresPostForApiCalls", OAuth2DefaultRequiresPostForApiCalls)); } }
        public bool RequiresBearerInAuthorizationHeader { get { return bool.Parse(Global.GetAppSettingValue("oauth2_requiresBearerInAuthorizationHeader", OAuth2DefaultRequiresBearerInAuthorizationHeader)); } }
        public string TokenUri { get { return Global.GetAppSettingValue("oauth2_tokenuri", OAuth2DefaultTokenUri); } }
        public bool DefaultTokenEndpointRequiresSlashAtTheEndOfRedirectUriForRootUris { get { return bool.Parse(Global.GetAppSettingValue("oauth2_tokenEndpointRequiresSlashAtTheEndOfRedirectUriForRootUris", "true")); } }
        public bool TokenEndpointNeedsClientSecretInPKCEMode { get { return bool.Parse(Global.GetAppSettingValue("oauth2_tokenEndpointNeedsClientSecretInPKCEMode", OAuth2DefaultTokenEndpointNeedsClientSecretInPKCEMode)); } }
        public string ClientSecret
        {
            get
            {
                // The callback page adds client_secret to the token request only when this flag is
                // on and this property is not null.
                if (TokenEndpointNeedsClientSecretInPKCEMode)
                {
                    try
                    {
                        // The stored setting holds the secret in encrypted form; it is decrypted
                        // with machine-scope data protection, so only a value encrypted on the
                        // same machine can be decrypted.
                        var dynamicClientSecret = Global.GetAppSettingValue("oauth2_clientSecret", OAuth2DefaultClientSecret);
                        var clientSecret = new ZalviRo.Core.Security.Principal.EncryptDecryptPassword(System.Security.Cryptography.DataProtectionScope.LocalMachine).Decrypt(
                            dynamicClientSecret
                        ).ToNonSecureString();
                        return clientSecret;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or decrypting returns the fixed text
                        // "<SECRET>", so no exception from here reaches the caller.
                        return "<SECRET>";
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Path of the certificates the callback page loads to verify ID token signatures; it is
        /// gated by the same flag as ClientSecret and is null when that flag is false.
        /// </summary>
        public string JwtCertificateFilePath
        {
            get
            {
                if (TokenEndpointNeedsClientSecretInPKCEMode)
                {
                    return Global.GetAppSettingValue("oauth2_jwtCertificateFilePath", OAuth2DefaultJwtCertificateFilePath);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
