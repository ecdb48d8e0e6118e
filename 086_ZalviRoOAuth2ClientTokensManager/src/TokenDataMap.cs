/*
 * Keeps token data by string key in a concurrent dictionary and saves the whole map to a file as
 * indented JSON, encrypted with the Windows data protection API and base64-encoded. Accessors lock
 * on the dictionary object itself, so the indexer, get, set, forget, ToJson and the save snapshot
 * do not interleave. Saving and loading retry on IOException with one-second pauses, and a missing
 * file on load yields an empty map unless throwOnError is set. FromJson and LoadTokenDataMap
 * replace the dictionary wholesale.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Newtonsoft.Json;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.Security.Cryptography;
using Newtonsoft.Json;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    public class TokenDataMap
    {
        /// <summary>
        /// MapKeyToTokenData управляет всем временем жизни ключей. 
        /// </summary>
        internal ConcurrentDictionary<string, TokenData> MapKeyToTokenData { get; set; } = new ConcurrentDictionary<string, TokenData>();

        /// <summary>
        /// The indexer takes the lock, and the methods it calls take the same lock again; Monitor
        /// locks are reentrant, so this does not deadlock.
        /// </summary>
        public TokenData this[string key]
        {
            get
            {
                lock (this.MapKeyToTokenData)
                {
                    return GetTokenData(key);
                }
            }

            set
            {
                lock (this.MapKeyToTokenData)
                {
                    SetTokenData(key, value);
                }
            }

        }

        public void SetTokenData(string key, TokenData tokenData)
        {
            // A null key is ignored silently instead of reaching the dictionary, which would
            // throw.
            if (key != null)
            {
                lock (this.MapKeyToTokenData)
                {
                    this.MapKeyToTokenData[key] = tokenData;
                }
            }
        }

        public TokenData GetTokenData(string key)
        {
            TokenData tokenData;
            lock (this.MapKeyToTokenData)
            {
                // A missing key yields null, while a null key makes the concurrent dictionary
                // throw ArgumentNullException.
                if (!this.MapKeyToTokenData.TryGetValue(key, out tokenData))
                {
                    tokenData = null;
                }
            }

            return tokenData;
        }

        public void Clear()
        {
            MapKeyToTokenData.Clear();
        }

        public TokenData ForgetTokenData(string key)
        {
            TokenData tokenData;
            lock (this.MapKeyToTokenData)
            {
                if (!MapKeyToTokenData.TryRemove(key, out tokenData))
                {
                    tokenData = null;
                }
            }
            return tokenData;
        }

        public string ToJson()
        {
            lock (MapKeyToTokenData)
            {
                return MapKeyToTokenData.ToJson();
            }
        }

        public static TokenDataMap FromJson(string json)
        {
            return new TokenDataMap { MapKeyToTokenData = json.FromJson<ConcurrentDictionary<string, TokenData>>() };
        }

        /// <summary>
        /// Only the snapshot is taken under the lock, and encryption runs outside it. The same
        /// entropy and scope must be passed to LoadTokenDataMap later. With maxTries 5 the write is
        /// tried up to five times with 1-second sleeps between tries; maxTries of zero or less
        /// writes nothing.
        /// </summary>
        public void SaveTokenDataMap(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5)
        {
            string tokenDataMapStr;
            lock (MapKeyToTokenData)
            {
                tokenDataMapStr = MapKeyToTokenData.ToJson(true);
            }
            var tokenDataMapEncrypted = new EncryptDecryptPassword().EncryptToBase64
                (
                    tokenDataMapStr, 
                    additionalEntropy,
                    encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser
                );
            var maxTriesLeft = maxTries;
            while (maxTriesLeft > 0)
            {
                maxTriesLeft--;
                try
                {
                    using (var writer = new StreamWriter(filePath))
                    {
                        writer.WriteLine(tokenDataMapEncrypted);
                    }
                    // Setting the counter to zero ends the loop after a successful write.
                    maxTriesLeft = 0;
                }
                catch (IOException)
                {
                    // Only the failure of the last attempt propagates; earlier failures wait one
                    // second and retry.
                    if (maxTriesLeft == 0)
                    {
                        throw;
                    }
                    Thread.Sleep(1000);
                }

            }
        }

        /// <summary>
        /// With maxTries 3 and a locked file, attempts one and two sleep, and attempt three
        /// rethrows only when throwOnError is set; otherwise an empty map is returned.
        /// FileNotFoundException derives from IOException, so it must be caught first; it stops
        /// retrying at once.
        /// </summary>
        public static TokenDataMap LoadTokenDataMap(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5, 
            bool throwOnError = false)
        {
            var maxTriesLeft = maxTries;
            string tokenDataMapBase64 = null;
            while (maxTriesLeft > 0)
            {
                maxTriesLeft--;
                try
                {
                    tokenDataMapBase64 = File.ReadAllText(filePath);
                    maxTriesLeft = 0;
                }
                catch (FileNotFoundException)
                {
                    maxTriesLeft = 0;
                    if (throwOnError)
                    {
                        throw;
                    }
                }
                catch (IOException)
                {
                    if (maxTriesLeft == 0)
                    {
                        if (throwOnError)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }

            }
            var tokenDataMap = new TokenDataMap();
            if (tokenDataMapBase64 != null)
            {
                var tokenDataMapStr = new EncryptDecryptPassword(encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser).DecryptFromBase64
                    (
                        tokenDataMapBase64,
                        additionalEntropy,
                        encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser
                    );
                // Replaces the new map's empty dictionary with the decrypted one.
                tokenDataMap.MapKeyToTokenData = tokenDataMapStr.FromJson<ConcurrentDictionary<string, TokenData>>();
            }

            return tokenDataMap;
        }

        public void Merge(TokenDataMap other)
        {
            foreach (var pair in other.MapKeyToTokenData)
            {
                // Entries from other overwrite any existing values that have the same keys.
                this.MapKeyToTokenData[pair.Key] = pair.Value;
            }
        }
    }
}
