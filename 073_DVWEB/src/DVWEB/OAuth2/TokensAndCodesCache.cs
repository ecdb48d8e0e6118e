using ZalviRo.Configuration;
using ZalviRo.Core.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Security;

namespace DVWEB.oauth2
{
    /// <summary>
    /// Base class of cached entries. The second base argument is passed through unchanged.
    /// </summary>
    public class TokensCacheValue : CacheExpiration<string, TokensCacheValue>
    {
        public WindowsIdentity WindowsIdentity { get; set; }

        public SecureString ClientID { get; set; }

        public TokensCacheValue(DateTime expirationTime) : base(expirationTime, 30) { }
    }

    public class CodesCacheValuePKCE : TokensCacheValue
    {
        public string CodeChallenge { get; set; }

        public CodesCacheValuePKCE(DateTime expirationTime) : base(expirationTime) { }
    }

    /// <summary>
    /// This Cache is used to store informations that will eventually be used to get the Windows identity from our authentication web services.
    /// For example, one may obtain an token (bearer), that is cached here along with the Windows identity it corresponds to.
    /// </summary>
    public class TokensAndCodesCache : SynchronizedCache<string, TokensCacheValue>
    {
        /// <summary>
        /// Tokens live 3600 seconds. Storing under an existing key replaces the earlier entry.
        /// </summary>
        public TokensCacheValue StoreToken(string token, WindowsIdentity wi, SecureString clientID)
        {
            var replaced = new TokensCacheValue(DateTime.Now.AddSeconds(3600));
            replaced.WindowsIdentity = wi;
            replaced.ClientID = clientID;
            this[token] = replaced;
            return replaced;
        }

        /// <summary>
        /// This overwrites the expiration on the caller's own object, setting it to now plus 3600
        /// seconds.
        /// </summary>
        public TokensCacheValue StoreToken(string token, TokensCacheValue data)
        {
            var now = DateTime.Now;
            var expirationTime = now.AddSeconds(3600);
            data.ExpirationTime = expirationTime;
            this[token] = data;
            return data;
        }

        /// <summary>
        /// Codes expire after 60 seconds, so the exchange has to happen within a minute.
        /// </summary>
        public CodesCacheValuePKCE StoreCode(string code, string codeChallenge, WindowsIdentity wi)
        {
            var replaced = new CodesCacheValuePKCE(DateTime.Now.AddSeconds(60));
            replaced.CodeChallenge = codeChallenge;
            replaced.WindowsIdentity = wi;
            this[code] = replaced;
            return replaced;
        }
    }
}
