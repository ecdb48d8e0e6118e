using System.Linq;
using System.Security;
using Google;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Misc;
using ZalviRo.Core.Diagnostics;
using ZalviRo.Google.InfraStructure;
using ZalviRo.Google.BigQuery.InfraStructure;
using Helper = ZalviRo.dordelix.Misc.Helper;
using ZalviRo.Google.UI;


namespace ZalviRo.Google
{
    /// <summary>
    /// Builds an authenticated service client of any type derived from BaseClientService, choosing
    /// the sign-in browser and how refresh tokens are handled.
    /// </summary>
    static public class NativeClientGoogleServiceProvider
    {
        /// <summary>
        /// Zero is the default and enables refresh token management without requiring a token;
        /// Required does the same but makes a missing refresh token an error; Disable skips refresh
        /// token management entirely. IgnoreOnce is not tested here, so it takes the same path as
        /// Zero.
        /// </summary>
        public enum RefreshTokenBehavior
        {
             Zero
            ,Required
            ,IgnoreOnce
            ,Disable
        }

        /// <summary>
        /// TService needs a parameterless constructor because the provider object creates the
        /// service instance itself.
        /// </summary>
        static public TService
        GetService<TService>(
             string                 clientId
            ,SecureString           clientSecret
            ,string[]               scopes                           = null 
            ,IRefreshTokenProvider  refreshTokenProvider             = null
            ,RefreshTokenBehavior   refreshTokenBehavior             = RefreshTokenBehavior.Zero
            ,bool                   useDefaultWebBrowserForGuiAuthorization     = false
            ,SecureString           predefinedRefreshToken           = null
            )
                where TService : global::Google.Apis.Services.BaseClientService, new()
        {
            // Read once so that every debug line below can name the process that produced it.
            string exeFileName = Process.GetCurrentProcessExecutableFileName();
            // The whole sign-in runs inside this scope, so the culture change made by
            // SetResetCultureInfo is reverted when the method returns or throws.
            using (new SetResetCultureInfo())
            {
                // The first level authorization code provider object
                IAuthorizationHelper authorizationCodeProvider = null;

                // If we use THE Default Web Browser
                //---------------------------------------------------------------------------------------
                if (useDefaultWebBrowserForGuiAuthorization)
                {
                    // Create an AuthorizationHelper object that uses the default Web browser.
                    authorizationCodeProvider = new AuthorizationHelper();

                    // If Refresh Token management is enabled
                    //...............................................................................
                    if (refreshTokenBehavior != RefreshTokenBehavior.Disable)
                    {
                        // If we have a PREDEFINED Refresh Token
                        //.......................................................................
                        if (predefinedRefreshToken != null)
                        {
                            // Create an AuthorizationHelperWithRefreshTokenManagement object 
                            // with the previously created authorization code provider object 
                            // (First Level Authoriazation Code Provider)
                            // and the predefined Refresh Token.
                            authorizationCodeProvider = new AuthorizationHelperWithRefreshTokenManagement(authorizationCodeProvider, predefinedRefreshToken);

                            // A predefined refresh token takes precedence, and
                            // refreshTokenProvider is then ignored even when it is supplied.
                            Helper.OutputDebugString(exeFileName + ", GetGoogleService: Using Web Browser based Authorization with Refresh Token support from Password.\n");
                        }

                        // If we DONT have a PREDEFINED Refresh Token
                        //.......................................................................
                        else
                        {
                            // Create an AuthorizationHelperWithRefreshTokenManagement object 
                            // with the previously created authorization code provider object 
                            // (First Level Authoriazation Code Provider)
                            // and the Refresh Token Provider object.
                            authorizationCodeProvider = new AuthorizationHelperWithRefreshTokenManagement(authorizationCodeProvider, refreshTokenProvider);
 
                            // refreshTokenProvider may still be null here, because null is its
                            // default value.
                            Helper.OutputDebugString(exeFileName + ", GetGoogleService: Using Web Browser based Authorization with Refresh Token support.\n");
                        }
                    }

                    // If Refresh Token management is NOT enabled
                    //...............................................................................
                    else
                    {
                        // With Disable, both predefinedRefreshToken and refreshTokenProvider are
                        // ignored, and only the plain default-browser helper is used.
                        Helper.OutputDebugString(exeFileName + ", GetGoogleService: Using Web Browser based Authorization WITHOUT Refresh Token support.\n");
                    }


                    // Create an object with all informations about the OAuth 2.0 authorization code 
                    // request. We provide a GUI object that implements IAskAuthorizationCodeToUser
                    // interface and the upper level authorization code provider object 
                    // (possibly with attached Refresh Token management object).
                    var glob = new GoogleServiceProviderWithIAuthorizationState<TService>(
                         clientId
                        ,clientSecret
                        ,new AskAuthorizationCodeToUserWithDialogBox()
                        ,authorizationCodeProvider
                        );

                    // Add scopes to the object with informations about OAuth 2.0 authorization code request
                    if (scopes != null)
                    {
                        // When scopes is null, whatever scopes the provider object holds by
                        // default stay in place.
                        glob.Scopes = scopes;
                    }

                    // Only Required sets this flag; every other behavior leaves it at the
                    // provider's default.
                    if (refreshTokenBehavior==RefreshTokenBehavior.Required)
                    {
                        // Set before GetService is called so that the check applies to this
                        // sign-in.
                        glob.ThrowIfRefreshTokenIsMissing = true;
                    }

                    // Finally, get the authenticated service
                    return glob.GetService();
                }

                // If we DONT use THE Default Web Browser
                //---------------------------------------------------------------------------------------
                else
                {
                    // Create an AuthorizationCodeProviderWithIE object with empty Url.
                    authorizationCodeProvider = new AuthorizationCodeProviderWithIE();

                    // If Refresh Token management is enabled
                    //...............................................................................
                    if (refreshTokenBehavior != RefreshTokenBehavior.Disable)
                    {
                        // If we have a PREDEFINED Refresh Token
                        //.......................................................................
                        if (predefinedRefreshToken != null)
                        {
                            // Create an AuthorizationHelperWithRefreshTokenManagement object 
                            // with the previously created authorization code provider object 
                            // (First Level Authoriazation Code Provider)
                            // and the predefined Refresh Token.
                            authorizationCodeProvider = new AuthorizationHelperWithRefreshTokenManagement(authorizationCodeProvider, predefinedRefreshToken);
                            
                            // This branch is labelled as running without any GUI even though it
                            // starts from the embedded-browser provider, because the predefined
                            // token is given to the wrapper.
                            Helper.OutputDebugString(exeFileName + ", GetGoogleService: Using Refresh Token ONLY (no GUI displayed) based Authorization from Password.\n");
                        }

                        // If we DONT have a PREDEFINED Refresh Token
                        //.......................................................................
                        else
                        {
                            // Create an AuthorizationHelperWithRefreshTokenManagement object 
                            // with the previously created authorization code provider object 
                            // (First Level Authoriazation Code Provider)
                            // and the Refresh Token Provider object.
                            authorizationCodeProvider = new AuthorizationHelperWithRefreshTokenManagement(authorizationCodeProvider, refreshTokenProvider);
                            
                            // As in the default-browser branch, the wrapper receives
                            // refreshTokenProvider, which may be null.
                            Helper.OutputDebugString(exeFileName + ", GetGoogleService: Using Internet Explorer based Authorization with Refresh Token support.\n");
                        }
                    }

                    // If Refresh Token management is NOT enabled
                    //...............................................................................
                    else
                    {
                       // The embedded-browser provider is used unwrapped, so the user signs in
                       // every time.
                       Helper.OutputDebugString(exeFileName + ", GetGoogleService: Using Internet Explorer based Authorization WITHOUT Refresh Token support.\n");
                    }


                    // Create an object with all informations about the OAuth 2.0 authorization code 
                    // request. We provide a GUI object that implements IAskAuthorizationCodeToUser
                    // interface and the upper level authorization code provider object 
                    // (possibly with attached Refresh Token management object).
                    var glob = new GoogleServiceProviderWithIAuthorizationState<TService>(
                         clientId
                        ,clientSecret
                        ,new AskAuthorizationCodeToUserWithDialogBox()
                        ,authorizationCodeProvider
                        );

                    // Add an Application Name to the object.
                    glob.ApplicationName = "ZalviRo Google Drive Client";

                    // Add scopes to the object with informations about OAuth 2.0 authorization code request
                    if (scopes != null)
                    {
                        // Scopes are set after ApplicationName, but both must be set before
                        // GetService runs.
                        glob.Scopes = scopes;
                    }

                    // This matches the default-browser branch, so Required behaves the same way in
                    // both.
                    if (refreshTokenBehavior==RefreshTokenBehavior.Required)
                    {
                        // Setting this flag makes GetService fail instead of returning a service
                        // that has no refresh token.
                        glob.ThrowIfRefreshTokenIsMissing = true;
                    }

                    // Finally, get the authenticated service
                    return glob.GetService();
                }
            }
        }
    }
}
