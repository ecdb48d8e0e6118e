/*
 * Handles the redirect back from the authorization server for the flow that Authorize starts. A
 * code must be present; otherwise it throws, adding any error and error_description from the
 * query. The state must be known to the shared StateManager. It then exchanges the code for
 * tokens, stored under the session's TokenDataMap key, using the PKCE verifier from Session and
 * the same redirect URI Authorize built. When a refresh token comes back, Serialize persists it
 * and Deserialize loads it back. The browser then goes to the identification page, or to
 * Error.aspx with the exception in Session["lastError"].
 */
using System;
using ZalviRo.Net;
using ZalviRo.OAuth2.Client.Common;
using DVBLL;


namespace DVWEB.oauth2.Client
{
    public class TokenCallback : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected async virtual void Page_Load(object sender, EventArgs e)
        {
            Response.BufferOutput = true;
            Response.Headers.Add("Content-Encoding", "identity");

            string tenantId = Authorize.GetPowerBITenantId(this);
            string clientId = Authorize.GetPowerBIClientId(this);
            string code = Request.QueryString["code"];

            // With no code, the query is searched for the server's error and error_description to
            // put in the message.
            if (string.IsNullOrWhiteSpace(code))
            {
                string error = "Authorization code is missing.";

                if (Request != null)
                {
                    if (Request.QueryString != null)
                    {
                        try
                        {
                            var query = Request.QueryString;
                            var tmpstr = query["error"];
                            if (tmpstr != null)
                            {
                                error += Environment.NewLine + "error: " + tmpstr;
                            }

                            tmpstr = query["error_description"];
                            if (tmpstr != null)
                            {
                                error += Environment.NewLine + "error_description: " + tmpstr;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // This throw comes before the try below, so it is not redirected to Error.aspx by
                // this page.
                throw new Exception(error);
            }

            string state = Request.QueryString["state"];

            if (string.IsNullOrWhiteSpace(state))
            {
                throw new Exception("The authorization server returned no state");
            }
            else
            {
                // Validate state
                object stateobject = Global.PowerBITokenManager.StateManager.GetState(state);
                // A state not issued by this StateManager is rejected before the code is used.
                if (stateobject == null)
                {
                    throw new Exception("The authorization server returned an invalid state");
                }
            }

            try
            {
                // The verifier is null when this session never ran Authorize's flow, for example
                // after arriving under another host name.
                string codeVerifier = Session["codeVerifier"] == null ? null : Session["codeVerifier"].ToString();

                string tokenDataKeyInTokenDataMap =
                    PowerBITokenManager.GetKeyFromSession(this);

                // The redirect URI is rebuilt by the same helper Authorize used, so it matches the
                // value sent with the authorize request.
                TokenData tokenData = await Global.PowerBITokenManager.ExchangeCodeForTokens(
                    tenantId,
                    tokenDataKeyInTokenDataMap,
                    Global.AzureTokenEndpoint,
                    clientId,
                    Authorize.GetPowerBIClientSecret(this),
                    code,
                    Authorize.BuildRedirectUriPartial(this),
                    codeVerifier,
                    Authorize.GetPowerBIProxy(this)
                );

                string refreshToken = tokenData.RefreshToken;
                // Without a refresh token there is nothing to persist, and only the access token
                // from the exchange is used.
                if (refreshToken != null)
                {
                    TokenData powerBITokenData = Global.PowerBITokenManager.TokenDataMap[
                        tokenDataKeyInTokenDataMap];
                    if (Global.PowerBITokenManager.Serialize(Session))
                    {
                        Response.Write("Authentication successful. Refresh token stored.<br/>");
                        // Deserialize reloads the refresh token from the stored login into the
                        // session's token data.
                        Global.PowerBITokenManager.Deserialize(Session);
                        var rtToBeUsed = powerBITokenData.RefreshToken;
                    }
                    else
                    {
                        Response.Write("Authentication successful. Refresh token NOT stored (Is password to store data defined)?<br/>");
                    }
                }
                else
                {
                    Response.Write("Authentication successful (no refresh token). Refresh token NOT stored.");
                }

                // redirect to debug dv web specific page
                Response.Redirect("~/Parameters/Identification.aspx#divPowerBIAuthentication", false);
            }
            catch (Exception ex)
            {
                // The exception is left in session for Error.aspx to show.
                Session["lastError"] = ex;
                Response.Redirect("~/Error.aspx", false);
            }
        }
    }
}
