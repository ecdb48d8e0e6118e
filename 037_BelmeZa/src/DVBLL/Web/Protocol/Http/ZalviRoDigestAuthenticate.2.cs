/*
 * Checks HTTP Digest credentials against a static cache shared by all instances. For each user,
 * realm, charset and context, the cache keeps the HA1 value and password from a successful check.
 * On a cache hit the base class verifies the digest against the cached HA1 through an intermediate
 * calculator, and the COM helper is not created. On a miss the nonce is verified and the server's
 * digest COM helper does the check, yielding HA1, user and password; success records the nonce and
 * fills the cache. Any exception, such as a header without a username or realm field, gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using ZalviRo.Web.Protocol.Http;
using ZalviRo.Secure.UserManagement;
using BelmeZa.SechlpSX;

using ZalviRo.Core.Collections.Generic;

using System.Web;
using ZalviRo.Core.Win32;
using SECHLPSXLib;

namespace DVBLL.Web.Protocol.Http
{
    public class ZalviRoDigestAuthenticate : DigestAuthenticate,  IDigestAuthenticate, IZalviRoWebProtocollHttpAuthenticate
    {
        int cacheTimeoutInSeconds = 300;
        public int CacheTimeoutInSeconds { get { return cacheTimeoutInSeconds; } set { cacheTimeoutInSeconds = value; }}

        public ZalviRoDigestAuthenticate()
        {
            init();
        }
        public ZalviRoDigestAuthenticate(IValidateDigestNonce iValidateDigestNonce)
            : base(iValidateDigestNonce)
        {
            init();
        }
        void init()
        {

        }
        internal static HA1Cache cache = new HA1CacheWithPassword();

        private class HA1CacheValueWithPassword : HA1CacheValue
        {
            public string Password { get; set; }
        }
        private class HA1CacheWithPassword : HA1Cache
        {
            /// <summary>
            /// Makes values created inside the cache carry a password too, so the
            /// HA1CacheValueWithPassword cast in Authenticate can succeed.
            /// </summary>
            protected override HA1CacheValue newHA1CacheValue(string ha1)
            {
                HA1CacheValueWithPassword  ret = new HA1CacheValueWithPassword();
                ret.HA1 = ha1;
                return ret;
            }
        }
        /// <summary>
        /// When true, cache hits and COM checks are written with OutputDebugString; the flag is
        /// copied into the intermediate calculator on each hit.
        /// </summary>
        public bool TraceHA1Cache { get; set; }

        private class CalculateDigestHA1Intermediate : ICalculateDigestHA1
        {
            public bool TraceHA1Cache { get; set; }

            // this class stores the HA1 value in the constructor parameter ha1.
            // the method GetHA1() ignores the contextProps u, password and realm parameters and 
            // always returns the stored value in ha1.


            public CalculateDigestHA1Intermediate(string ha1)
            {
                HA1 = ha1;
            }

            public IProvidePassword PasswordProvider { get; set;  }
    
            public string GetHA1(IContextProps iContextProps, string username, string realm, string charset)
            {
                if (TraceHA1Cache)
                    Kernel.OutputDebugString("Using HA1 stored in cache for user [" + username + "]" + Environment.NewLine);
         
                return HA1;
 
            }

            public string HA1 { get; set; }
        }

        private class ProvideNullPassword : IProvidePassword
        {
            /// <summary>
            /// Returns null for every user; on a cache hit the HA1 is already known and the
            /// intermediate calculator ignores passwords.
            /// </summary>
            public string GetPassword(string user, int flags, object extra) 
            {
                return null;
            }
        }
        public bool Authenticate(IContextProps iContextProps, string authHeader,
                IProvidePassword iProvidePassword)
        {
            try
            {
                IDictionary<string, string> d = GetValsInAuthHeader(authHeader);
                
                string charset;
                // A missing charset becomes an empty string, so requests with and without a
                // charset use different cache keys.
                if (!d.TryGetValue("charset", out charset))
                    charset = string.Empty;

    
               // The indexer throws when the header has no username, and the same holds for realm
               // below; the catch turns that into false.
               string username =  d["username"];

                /*
                    * The digest contains the md5 sum of username:realm:password.
                    * the ha1's are cached so that they are no longer recalculated.
                    * ha1's are indexed by user, realm and charset as is the case with the http authentication methods in general.
                    */ 
                HA1CacheKey key = new HA1CacheKey(username, d["realm"], charset, iContextProps);
                
                // A missing entry or one of another value type is null after as, and the request
                // falls through to the full check.
                HA1CacheValueWithPassword  valueWasCached = cache.Lookup(key) as HA1CacheValueWithPassword;
                if (valueWasCached != null) 
                {
                    // Replaces the base class calculator on this instance, so the base verifies
                    // the response digest with the cached HA1 and does not recompute it.
                    calculateDigestHA1 = new CalculateDigestHA1Intermediate( valueWasCached.HA1);
                    ((CalculateDigestHA1Intermediate)this.calculateDigestHA1).TraceHA1Cache = TraceHA1Cache;
                    bool cachedAuthenticated = base.Authenticate(iContextProps, authHeader, new ProvideNullPassword());
                    // Only a successful digest check restores the cached password; a failure
                    // leaves the password field unchanged.
                    if (cachedAuthenticated)
                        password = valueWasCached.Password;
                    return cachedAuthenticated;
                }
                    

                // The following step verifies that the nonce was sent from the server earlier
                bool verified = IsValidNonce(d);

                // A nonce the server did not issue ends the check before the COM helper is
                // created.
                if (!verified)
                    return false;      

                if (TraceHA1Cache)
                    Kernel.OutputDebugString("Using SECHLPSXLib.D7DigestAuthenticate.Authenticate() to authenticateuser [" + d["username"] + "]" + Environment.NewLine);

                // the server's COM class; under Mono, which has no COM (creating one aborts it), its stand-in (stubs/SECHLPSXLib)
                dynamic SecureHelper = Type.GetType("Mono.Runtime") != null ? new D7DigestAuthenticate() : Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("5B2E023B-9331-4D73-AB89-7200A9A74D6E")));

                ID7AuthenticateHlp d7AuthenticateHlp = SecureHelper as ID7AuthenticateHlp;

                ID7DigestAuthenticate d7DigestAuthenticate = d7AuthenticateHlp as ID7DigestAuthenticate;

                // Passes this instance's AuthRequired setting on as the helper's qop requirement.
                d7AuthenticateHlp.DigestQopAuthRequired = this.AuthRequired;

                bool authenticated = d7AuthenticateHlp.Authenticate(iContextProps, authHeader);

                // HA1 is read whether or not the check succeeded, but it is stored only on
                // success.
                string retrievedHA1 = d7DigestAuthenticate.HA1;


                if (authenticated)
                {
                    userName = d7AuthenticateHlp.UserName;
                    password = d7AuthenticateHlp.Password;

                    // only store value in the base class after the authentication has succeeded.

                     base.Add(d["nonce"]);

                     // Expiry is now plus cacheTimeoutInSeconds in local time; at the default 300,
                     // an entry made at 10:00:00 expires at 10:05:00.
                     cache.Set(key, new HA1CacheValueWithPassword { HA1 = retrievedHA1, ExpireDate = DateTime.Now.AddSeconds(cacheTimeoutInSeconds), Password = password });

                }

                return authenticated;




            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// The interface method forwards to the public Authenticate, so both entry points behave
        /// the same.
        /// </summary>
        bool IZalviRoWebProtocollHttpAuthenticate.Authenticate(IContextProps iContextProps, string authHeader,
               IProvidePassword iProvidePassword)
        {
            return Authenticate(iContextProps, authHeader, iProvidePassword);
        }


    }
}
