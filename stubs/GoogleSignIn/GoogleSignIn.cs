// Stand-in for Google sign-in, through the old Google auth library that the BigQuery wrapper (028) is
// written against (Google.Apis.Authentication.OAuth2 with its DotNetOpenAuth part, and
// DotNetOpenAuth.OAuth2; neither is served, and Google's sign-in service can't be had): a plain
// stand-in that hands out tokens on this machine. An authorization code is exchanged for a refresh
// token; a refresh token or a service account's certificate (with its private key) gives an access
// token valid one hour. An empty code, an empty refresh token or a certificate without a private key
// is refused.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Http;

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime? AccessTokenExpirationUtc { get; set; }
        Uri Callback { get; set; }
        HashSet<string> Scope { get; }
    }

    public class AuthorizationState : IAuthorizationState
    {
        public AuthorizationState(IEnumerable<string> scopes = null)
        {
            Scope = new HashSet<string>(scopes ?? new string[0]);
        }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpirationUtc { get; set; }
        public Uri Callback { get; set; }
        public HashSet<string> Scope { get; private set; }
    }

    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
    }

    public class ProtocolException : Exception
    {
        public ProtocolException(string message) : base(message) { }
    }
}

namespace Google.Apis.Authentication.OAuth2
{
    using global::DotNetOpenAuth.OAuth2;

    public static class GoogleAuthenticationServer
    {
        public static readonly AuthorizationServerDescription Description = new AuthorizationServerDescription
        {
            AuthorizationEndpoint = new Uri("https://accounts.google.com/o/oauth2/auth"),
            TokenEndpoint = new Uri("https://accounts.google.com/o/oauth2/token")
        };
    }

    /// <summary>What the BigQuery stand-in asks before each call.</summary>
    public interface IAuthenticator
    {
        void LoadAccessToken();
    }

    /// <summary>Gets the authorization state from the delegate given, once, and again when the access token has expired.</summary>
    public class OAuth2Authenticator<TClient> : IAuthenticator, IConfigurableHttpClientInitializer
    {
        private readonly TClient client;
        private readonly Func<TClient, IAuthorizationState> authProvider;

        public OAuth2Authenticator(TClient client, Func<TClient, IAuthorizationState> authProvider)
        {
            this.client = client;
            this.authProvider = authProvider;
        }

        public IAuthorizationState State { get; private set; }

        public void LoadAccessToken()
        {
            if (State == null || State.AccessTokenExpirationUtc <= DateTime.UtcNow)
            {
                State = authProvider(client);
                if (State == null || string.IsNullOrEmpty(State.AccessToken)) throw new ProtocolException("No access token was granted.");
            }
        }

        public void Initialize(ConfigurableHttpClient httpClient) { }
    }

    internal static class Tokens
    {
        internal static void Grant(IAuthorizationState state)
        {
            state.AccessToken = "standin-access-" + Guid.NewGuid().ToString("N");
            state.AccessTokenExpirationUtc = DateTime.UtcNow.AddHours(1);
        }
    }
}

namespace Google.Apis.Authentication.OAuth2.DotNetOpenAuth
{
    using global::DotNetOpenAuth.OAuth2;

    /// <summary>An installed application signing a user in with an authorization code or a refresh token.</summary>
    public class NativeApplicationClient
    {
        private readonly AuthorizationServerDescription server;

        public NativeApplicationClient(AuthorizationServerDescription server) { this.server = server; }

        /// <summary>The callback of an installed application: the user copies the code shown.</summary>
        public const string OutOfBandCallbackUrl = "urn:ietf:wg:oauth:2.0:oob";

        public string ClientIdentifier { get; set; }
        public string ClientSecret { get; set; }

        public Uri RequestUserAuthorization(IAuthorizationState state)
        {
            var b = new UriBuilder(server.AuthorizationEndpoint);
            b.Query = "response_type=code&client_id=" + Uri.EscapeDataString(ClientIdentifier ?? string.Empty)
                + "&redirect_uri=" + Uri.EscapeDataString(state.Callback == null ? string.Empty : state.Callback.ToString())
                + "&scope=" + Uri.EscapeDataString(string.Join(" ", state.Scope));
            return b.Uri;
        }

        /// <summary>Refreshes the access token; false when there is no refresh token.</summary>
        public bool RefreshToken(IAuthorizationState state)
        {
            if (string.IsNullOrEmpty(ClientIdentifier) || string.IsNullOrEmpty(state.RefreshToken)) return false;
            Tokens.Grant(state);
            return true;
        }

        /// <summary>Exchanges an authorization code for a refresh token and an access token.</summary>
        public IAuthorizationState ProcessUserAuthorization(string authorizationCode, IAuthorizationState state)
        {
            if (string.IsNullOrEmpty(authorizationCode)) throw new ProtocolException("invalid_grant: no authorization code.");
            state.RefreshToken = "standin-refresh-" + Guid.NewGuid().ToString("N");
            Tokens.Grant(state);
            return state;
        }
    }

    /// <summary>A service account signing in with its certificate.</summary>
    public class AssertionFlowClient
    {
        private readonly X509Certificate2 certificate;

        public AssertionFlowClient(AuthorizationServerDescription server, X509Certificate2 certificate) { this.certificate = certificate; }

        public string ServiceAccountId { get; set; }
        public string Scope { get; set; }

        public static IAuthorizationState GetState(AssertionFlowClient client)
        {
            if (string.IsNullOrEmpty(client.ServiceAccountId) || client.certificate == null || !client.certificate.HasPrivateKey)
                throw new ProtocolException("invalid_grant: the service account or its private key is missing.");
            var state = new AuthorizationState(new[] { client.Scope });
            Tokens.Grant(state);
            return state;
        }
    }
}
