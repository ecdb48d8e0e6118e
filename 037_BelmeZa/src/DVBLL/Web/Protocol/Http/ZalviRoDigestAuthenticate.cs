/*
 * Digest authentication that caches each user's HA1 hash, along with the password, in a static
 * cache keyed by username, realm, charset and context. On a cache hit, the base digest check runs
 * against the cached HA1, with a provider that returns no password. On a miss, the nonce is
 * checked and a COM digest helper authenticates the header. On success, the helper's HA1 and
 * password are cached for CacheTimeoutInSeconds and the nonce is added. Any exception yields
 * false.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ZalviRo.Web.Protocol.Http;
using ZalviRo.Core.Win32;
using SECHLPSXLib;

namespace DVBLL.Web.Protocol.Http
{
    public class ZalviRoDigestAuthenticate : DigestAuthenticate, IZalviRoWebProtocollHttpAuthenticate
    {
        private int cacheTimeoutInSeconds = 300;

        public int CacheTimeoutInSeconds
        {
            get { return this.cacheTimeoutInSeconds; }
            set { this.cacheTimeoutInSeconds = value; }
        }

        public bool TraceHA1Cache
        {
            get;
            set;
        }

        /// <summary>
        /// Static and created as the subclass, so entries can carry a password. A value of another
        /// type casts to null below and is handled as a miss.
        /// </summary>
        internal static HA1Cache cache = new HA1CacheWithPassword();

        class HA1CacheValueWithPassword : HA1CacheValue
        {
            public string Password
            {
                get;
                set;
            }
        }

        class HA1CacheWithPassword : HA1Cache
        {
            /// <summary>
            /// Overrides value creation so entries built by the base cache also have a Password
            /// slot.
            /// </summary>
            protected override HA1CacheValue newHA1CacheValue(string ha1)
            {
                return new HA1CacheValueWithPassword() { HA1 = ha1 };
            }
        }

        /// <summary>
        /// Hands an already known HA1 to the base digest check instead of computing it from a
        /// password.
        /// </summary>
        class CalculateDigestHA1Intermediate : ICalculateDigestHA1
        {
            public bool TraceHA1Cache
            {
                get;
                set;
            }

            public CalculateDigestHA1Intermediate(string ha1)
            {
                HA1 = ha1;
            }

            public IProvidePassword PasswordProvider
            {
                get;
                set;
            }

            public string GetHA1(IContextProps iContextProps, string username, string realm, string charset)
            {
                if (TraceHA1Cache)
                {
                    Kernel.OutputDebugString("Using HA1 stored in cache for user [" + username + "]" + Environment.NewLine);
                }

                return HA1;
            }

            public string HA1
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Returns null for every user. It is used on cache hits, where the HA1 alone is enough.
        /// </summary>
        class ProvideNullPassword : IProvidePassword
        {
            public string GetPassword(string user, int flags, Object extra)
            {
                return null;
            }
        }

        public ZalviRoDigestAuthenticate()
        {
            this.init();
        }

        public ZalviRoDigestAuthenticate(IValidateDigestNonce iValidateDigestNonce) : base(iValidateDigestNonce)
        {
            this.init();
        }

        private void init()
        {
        }

        public bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            try
            {
                IDictionary<string, string> vals = DigestAuthenticate.GetValsInAuthHeader(authHeader);

                string charset;

                // charset is optional in the header. A missing charset becomes empty so the key is
                // always complete.
                if (!vals.TryGetValue("charset", out charset))
                {
                    charset = String.Empty;
                }

                // username and realm must be present. If either is absent, the indexer throws and
                // the catch returns false.
                HA1CacheKey hA1CacheKey = new HA1CacheKey(vals["username"], vals["realm"], charset, iContextProps);

                HA1CacheValueWithPassword hA1CacheValueWithPassword = cache.Lookup(hA1CacheKey) as HA1CacheValueWithPassword;

                if (hA1CacheValueWithPassword != null)
                {
                    // Swaps in the cached HA1 so the base check can verify the response without a
                    // password.
                    this.calculateDigestHA1 = new CalculateDigestHA1Intermediate(hA1CacheValueWithPassword.HA1) { TraceHA1Cache = this.TraceHA1Cache };

                    bool result = base.Authenticate(iContextProps, authHeader, new ProvideNullPassword());

                    if (result)
                    {
                        // Restores the password stored with the entry when it was first
                        // authenticated.
                        this.password = hA1CacheValueWithPassword.Password;
                    }

                    return result;
                }  
                else
                {
                    // On a miss the nonce is checked first, so a rejected nonce never reaches the
                    // helper.
                    if (!this.IsValidNonce(vals))
                    {
                        return false;
                    }

                    if (this.TraceHA1Cache)
                    {
                        Kernel.OutputDebugString("Using SECHLPSXLib.D7DigestAuthenticate.Authenticate() to authenticateuser [" + vals["username"] + "]" + Environment.NewLine);
                    }

                    ID7AuthenticateHlp dVAuthenticateHlp = new D7DigestAuthenticate() as ID7AuthenticateHlp;

                    ID7DigestAuthenticate digestAuthenticate = dVAuthenticateHlp as ID7DigestAuthenticate;

                    // Passes the base class's qop requirement on to the helper.
                    dVAuthenticateHlp.DigestQopAuthRequired = base.AuthRequired;

                    bool result = dVAuthenticateHlp.Authenticate(iContextProps, authHeader);

                    // Read through the second interface of the same COM object, after Authenticate
                    // has run.
                    string HA1Generated = digestAuthenticate.HA1;

                    if (result)
                    {
                        this.userName = dVAuthenticateHlp.UserName;

                        this.password = dVAuthenticateHlp.Password;

                        // The nonce is added only on success.
                        this.Add(vals["nonce"]);

                        // Expiry uses local time. For example, the default of 300 seconds keeps
                        // the entry for five minutes after this login.
                        cache.Set(hA1CacheKey, new HA1CacheValueWithPassword() { HA1 = HA1Generated, ExpireDate = DateTime.Now.AddSeconds(this.cacheTimeoutInSeconds), Password = password });
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the public method, so both call paths
        /// behave alike.
        /// </summary>
        bool IZalviRoWebProtocollHttpAuthenticate.Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            return this.Authenticate(iContextProps, authHeader, iProvidePassword);
        }
    }
}
