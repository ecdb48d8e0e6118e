/*
 * Builds SSDClient instances for COM callers, who pass the code provider as a plain object. That
 * object is cast with as, so anything that does not implement IAuthorizationCodeProvider arrives
 * as null.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.UI;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.SSDClientFactory)]
    [ComDefaultInterface(typeof(ISSDClientFactory))]
    public class SSDClientFactory
        : ISSDClientFactory
    {
        public ISSDClient CreateDefault(object authorizationCodeProvider = null)
        {
            return new SSDClient(authorizationCodeProvider as Tokens.IAuthorizationCodeProvider);
        }

        public ISSDClient Create(string host, string clientId, string clientSecret, string scheme = "https", int port = 0, object authorizationCodeProvider = null)
        {
            return new SSDClient(host, clientId, clientSecret, scheme, port, authorizationCodeProvider as Tokens.IAuthorizationCodeProvider);
        }

        /// <summary>
        /// Each factory makes one provider that forces login. Create and CreateDefault use it only
        /// when the caller passes it back in.
        /// </summary>
        private Tokens.IAuthorizationCodeProvider _defaultAuthorizationCodeProvider = new AuthorizationCodeProvider
        {
            AlwaysForceLogin = true
        };

        public object DefaultAuthorizationCodeProvider => _defaultAuthorizationCodeProvider;
    }

    static partial class Guids
    {
        public const string SSDClientFactory = "DA1238D8-0E50-4F4E-A26D-BBFBB6C95B44";
    }
}
