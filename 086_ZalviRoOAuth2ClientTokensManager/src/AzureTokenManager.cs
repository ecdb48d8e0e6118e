/*
 * Supplies the Azure AD details for the shared TokenManager flow: endpoint templates, scopes, the
 * mail server, and a test of whether an error response demands a client secret. Endpoints come
 * from appSettings when present and fall back to defaults, and the Build methods fill in the
 * tenant slot of each template. IsClientSecretRequired parses the token response JSON into a
 * dictionary and inspects its error_codes and error_description entries.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.OAuth2.Client.Common;
using Newtonsoft.Json;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    public partial class AzureTokenManager : TokenManager
    {
        #region Public Properties

        /// <summary>
        /// {0} is the tenant; the Build methods substitute "common" when no tenant is given. The
        /// appSettings of the same names (or these fields) point them elsewhere, e.g. at a stand-in.
        /// </summary>
        static public string AzureAuthorizeEndpoint = global::System.Configuration.ConfigurationManager.AppSettings["AzureAuthorizeEndpoint"] ?? "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize";
        static public string AzureDeviceAuthorizeEndpoint = global::System.Configuration.ConfigurationManager.AppSettings["AzureDeviceAuthorizeEndpoint"] ?? "https://login.microsoftonline.com/{0}/oauth2/v2.0/devicecode";
        static public string AzureTokenEndpoint = global::System.Configuration.ConfigurationManager.AppSettings["AzureTokenEndpoint"] ?? "https://login.microsoftonline.com/{0}/oauth2/v2.0/token";
        // Scopes For Azure AD
        public static readonly string PowerBIScopes = "https://analysis.windows.net/powerbi/api/.default offline_access";
        /// <summary>
        /// Returned by GetMailScopes; offline_access requests a refresh token along with the access
        /// token.
        /// </summary>
        public static readonly string MailScopes = "https://outlook.office365.com/SMTP.Send offline_access";
        public static readonly string MailServer = "smtp.office365.com";
        public static readonly string OneDriveScopes = "Files.ReadWrite offline_access";

        #endregion

        #region Private Methods

        /// <summary>
        /// A JSON array value such as error_codes comes back as a Newtonsoft array token inside the
        /// dictionary. Text that is not valid JSON throws.
        /// </summary>
        private static IDictionary<string, dynamic> DeserializeResponseContent(string responseContent)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(responseContent);
        }

        /// <summary>
        /// The error_codes array of an error response, or null when it has none.
        /// </summary>
        private static dynamic[] GetErrorCodes(IDictionary<string, dynamic> response)
        {
            var errorCodes = response.Lookup("error_codes", false);

            if (errorCodes == null)
                return null;

            // Elements stay dynamic JSON tokens, and callers compare them by their ToString text.
            return ((IEnumerable<dynamic>)errorCodes).ToArray();
        }

        private static string GetErrorDescription(IDictionary<string, dynamic> response)
        {
            var errorDescription = response.Lookup("error_description", false);

            if (errorDescription == null)
                return null;

            return errorDescription.ToString();
        }

        #endregion

        public override ZalviRo.OAuth2.Client.Common.OAuth2ProviderType GetOAuth2ProviderType()
        {
            return OAuth2ProviderType.Azure;
        }

        #region Public Methods

        public override string GetAuthorizeEndpoint()
        {
            return AzureAuthorizeEndpoint;
        }

        public override string GetDeviceAuthorizeEndpoint()
        {
            return AzureDeviceAuthorizeEndpoint;
        }

        public override string BuildAuthorizeEndpoint(string tenantId)
        {
            string authorizeEndpoint = string.Format(GetAuthorizeEndpoint(), string.IsNullOrWhiteSpace(tenantId) ? "common" : tenantId);
            return authorizeEndpoint;
        }

        public override string BuildDeviceAuthorizeEndpoint(string tenantId)
        {
            return string.Format(GetDeviceAuthorizeEndpoint(), string.IsNullOrWhiteSpace(tenantId) ? "common" : tenantId);
        }

        public override string BuildTokenEndpoint(string tenantId)
        {
            return string.Format(GetTokenEndpoint(), string.IsNullOrWhiteSpace(tenantId) ? "common" : tenantId);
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
            return OneDriveScopes;
        }

        #endregion

        public override string GetTokenEndpoint()
        {
            return AzureTokenEndpoint;
        }

        /// <summary>
        /// Returns false when the response has no error_codes. It returns true when one code reads
        /// "7000218", or when one code reads "900144" and the description mentions client_secret.
        /// The sample response below takes the second path and yields true.
        /// </summary>
        protected override bool IsClientSecretRequired(string responseContent)
        {
            var response = DeserializeResponseContent(responseContent);

            dynamic[] errorCodes = GetErrorCodes(response);

            if (errorCodes == null)
            {
                // errorCodes is not set
                return false;
            }

            // To get an error list: https://login.microsoftonline.com/common/.well-known/openid-configuration
            bool isRequired = (errorCodes.Select(x => x.ToString()).Contains("7000218"));
            if (!isRequired)
            {
                // есть случаи, когда такие строки ("900144" + "client_secret") и не содержит 7000218
                // Пример 
                // {"error":"invalid_request","error_description":"AADSTS900144: The request body must contain the following parameter: 'client_secret'.\r\nTrace ID: 86bf763e-e014-45a6-accd-b65c6c116101\r\nCprrelation ID: 6036b85b-63c8-4091-8997-e2c9be0a5b8e\r\nTimestamp: 2021-11-08 23:49:42Z","error_codes":[900144],"timestamp":"2021-11-08 23:49:42Z","trace_id":"86bf763e-e014-45a6-accd-b65c6c116101","correlation_id":"6036b85b-63c8-4091-8997-e2c9be0a5b8e","error_uri":"https://sts.windows.net/error_uri?errorcode=AADSTS900144"}
                if (errorCodes.Select(x => x.ToString()).Contains("900144"))
                {
                    // A missing description becomes empty, so code 900144 alone gives false
                    // instead of a null dereference.
                    var errorDescription = GetErrorDescription(response) ?? string.Empty;
                    if (errorDescription.Contains("client_secret"))
                        isRequired = true;
                }
            }
            return isRequired;
        }
    }
}
