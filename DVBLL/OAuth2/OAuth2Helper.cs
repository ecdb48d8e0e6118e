using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web;
using Newtonsoft.Json;
using ZalviRo.Driver.Interop;
using ZalviRo.Driver.WCF.OAuth2;

namespace DVBLL.OAuth2
{
    /// <summary>The HTTP status of an OAuth2 error answer (RFC 6749 5.2, RFC 6750 3.1).</summary>
    public enum OAuth2StatusCode
    {
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        InternalServerError = 500
    }

    /// <summary>An OAuth2 request that is refused: a missing, expired or unknown token, a bad parameter.</summary>
    public class OAuth2InvalidRequestException : Exception
    {
        public OAuth2InvalidRequestException(string message) : base(message) { }
    }

    /// <summary>The JSON body of an OAuth2 error answer and its HTTP status.</summary>
    public class OAuth2ErrorResponse
    {
        public string error { get; set; }
        public string error_description { get; set; }

        [JsonIgnore]
        public OAuth2StatusCode status_code { get; set; }
    }

    /// <summary>
    /// The portal's side of its own OAuth2 server: the checks and tokens of the Driver service's
    /// OAuth2Management endpoint (077 over 062), and the OAuth2 error answers of the site.
    /// </summary>
    public class OAuth2Helper : ZalviroOAuth2Helper
    {
        private IOAuth2Module Module
        {
            get
            {
                if (!m_bConnected)
                    CheckConnection();
                return m_pipeProxy;
            }
        }

        /// <summary>Checks the authorization request of the query string (client, redirect URI, response type...).</summary>
        public OAuth2AuthRequestData VerifyAuthorizationRequestParameters(HttpContext context)
        {
            var qs = context.Request.QueryString;
            var authRequest = new OAuth2AuthRequest
            {
                client_id = qs["client_id"],
                access_type = qs["access_type"],
                redirect_uri = qs["redirect_uri"],
                scope = qs["scope"],
                response_type = qs["response_type"],
                prompt = qs["prompt"],
                approval_prompt = qs["approval_prompt"],
                state = qs["state"],
                hint = qs["login_hint"],
                min_alv = qs["min_alv"],
                code_challenge = qs["code_challenge"],
                code_challenge_method = qs["code_challenge_method"]
            };
            try
            {
                return Module.VerifyAuthorizationRequestParameters(authRequest);
            }
            catch (FaultException ex)
            {
                throw new OAuth2InvalidRequestException(ex.Message);
            }
        }

        /// <summary>The access token of the user the request data names, signed in already.</summary>
        public OAuth2AuthUserData AuthorizeAfterLogin(OAuth2AuthRequestData requestData)
        {
            return Module.AuthorizeAfterLogin(requestData);
        }

        /// <summary>Refuses a page of another origin than the client's registered JavaScript origins.</summary>
        public void VerifyJavascriptOrigin(string clientID, Uri referrer)
        {
            try
            {
                Module.VerifyJavascriptOrigin(clientID, referrer.GetLeftPart(UriPartial.Authority));
            }
            catch (FaultException ex)
            {
                throw new UnauthorizedAccessException(ex.Message);
            }
        }

        /// <summary>The OAuth2 client IDs the service keeps (/Parameters/Identification.aspx, administrators).</summary>
        public List<OAuth2ClientCredentials> GetClientsDescriptions(HttpContext context)
        {
            return Module.GetClientsDescriptions();
        }

        public void CreateNewOAuth2ClientID(OAuth2ClientCredentials client)
        {
            Module.AddNewClientID(client);
        }

        public void UpdateOAuth2ClientID(string clientID, OAuth2ClientCredentials client)
        {
            Module.UpdateClientID(clientID, client);
        }

        public void DeleteOAuth2ClientID(string clientID)
        {
            Module.DeleteClientID(clientID);
        }

        /// <summary>
        /// A missing, unknown or expired token answers 401 (invalid_token), a refused origin 403, any other
        /// fault 500 (server_error).
        /// </summary>
        public static OAuth2ErrorResponse OAuth2ErrResponseFromExceptionToJson(Exception ex)
        {
            if (ex is OAuth2InvalidRequestException || ex is System.Security.Authentication.AuthenticationException)
                return new OAuth2ErrorResponse { error = "invalid_token", error_description = ex.Message, status_code = OAuth2StatusCode.Unauthorized };
            if (ex is UnauthorizedAccessException)
                return new OAuth2ErrorResponse { error = "unauthorized_client", error_description = ex.Message, status_code = OAuth2StatusCode.Forbidden };
            return new OAuth2ErrorResponse { error = "server_error", error_description = ex.Message, status_code = OAuth2StatusCode.InternalServerError };
        }

        public static string OAuth2ErrorResponseToJson(OAuth2ErrorResponse err)
        {
            return JsonConvert.SerializeObject(err);
        }
    }
}
