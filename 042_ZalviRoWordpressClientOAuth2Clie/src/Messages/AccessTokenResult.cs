/*
 * Holds the token endpoint's reply while keeping both tokens as SecureString. The snake_case
 * string properties are what Json.NET reads and writes; they convert to and from the SecureString
 * properties, which Json.NET ignores.
 */
using ZalviRo.Core.Strings;
using Newtonsoft.Json;
using System;
using System.Security;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class AccessTokenResult : Result, IResult, ICloneable
    {
        [JsonIgnore]
        public SecureString AccessToken { get; set; }

        [JsonIgnore]
        public SecureString RefreshToken { get; set; }

        /// <summary>
        /// The old SecureString is disposed before the reference is dropped, so its buffer is
        /// released before a new value replaces it.
        /// </summary>
        private void DisposeAccessToken()
        {
            if (AccessToken != null)
            {
                AccessToken.Dispose();
                AccessToken = null;
            }
        }

        private void DisposeRefreshToken()
        {
            if (RefreshToken != null)
            {
                RefreshToken.Dispose();
                RefreshToken = null;
            }
        }

        public string access_token
        {
            get
            {
                if (AccessToken == null)
                    return null;
                return AccessToken.ToNonSecureString();
            }
            // Setting always disposes the previous SecureString first. Setting null leaves
            // AccessToken null, so the getter then returns null.
            set
            {
                DisposeAccessToken();
                if (value != null)
                    AccessToken = value.ToSecureString(true);
            }
        }
        public int expires_in { get; set; }
        public string token_type { get; set; }
        public string scope { get; set; }
        public string refresh_token
        {
            get
            {

                if (RefreshToken == null)
                    return null;
                return RefreshToken.ToNonSecureString();
            }
            set
            {
                DisposeRefreshToken();
                if (value != null)
                    RefreshToken = value.ToSecureString(true);
            }
        }

        /// <summary>
        /// base.Clone&lt;T&gt; creates the instance. The token fields are then copied through their
        /// string setters, so the clone gets SecureStrings built from the plain text instead of the
        /// original references.
        /// </summary>
        internal new T Clone<T>() where T : AccessTokenResult, new()
        {
            var o = base.Clone<T>();
            o.access_token = access_token;
            o.expires_in = expires_in;
            o.token_type = token_type;
            o.scope = scope;
            o.refresh_token = refresh_token;

            return o;
        }

        public override object Clone()
        {
            return Clone<AccessTokenResult>();
        }
    }
}
