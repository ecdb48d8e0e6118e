/*
 * Holds one OAuth2 token set as the concrete ITokenData. Expiry is kept twice, as a DateTimeOffset
 * and as a DateTime, and each setter rebuilds the other, so whichever was set last wins. The user
 * name comes from decoding a JWT payload and running a claim reader chosen by provider.
 * SaveTokenData and LoadTokenData persist the JSON form, encrypted to base64 under a current-user
 * or local-machine protection scope plus caller entropy. Both retry IO failures one second apart.
 * Refresh hands this instance to TokenManager, which must be assigned first.
 */
using System;
using Newtonsoft.Json;
using System.Threading;
using System.Security.Cryptography;
using ZalviRo.Newtonsoft.Json;
using Jose;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Win32;

namespace ZalviRo.OAuth2.Client.Common
{
    public class TokenData : ITokenData, ITokenDataCOM, ICloneable
    {
        public TokenData()
        {
        }

        public TokenData(OAuth2ProviderType oAuth2ProviderType)
        {
            OAuth2ProviderType = oAuth2ProviderType;
        }

        public OAuth2ProviderType OAuth2ProviderType { get; set; }
        public string AccessToken { get; set; }
        public string OpenIdToken { get; set; }
        public string Scopes { get; set; }
        /// <summary>
        /// Holds the offset form of the expiry, which ExpirationTimeOffset returns with its
        /// fraction and offset intact.
        /// </summary>
        private DateTimeOffset _expirationDelay;

        public DateTimeOffset ExpirationTimeOffset
        {
            get => _expirationDelay;
            set
            {
                _expirationDelay = value;
                // Only whole seconds are copied, converted to UTC, and the offset itself is not
                // kept in _expirationTime.
                var utc = _expirationDelay.UtcDateTime;
                // Example: 10:30:15.7 at +02:00 stores 08:30:15 here with kind Unspecified, while
                // the getter still returns 10:30:15.7 +02:00.
                _expirationTime = new DateTime(utc.Year, utc.Month, utc.Day, utc.Hour, utc.Minute, utc.Second);
            }
        }

        private DateTime _expirationTime;

        public DateTime ExpirationTime { get => _expirationTime; set
            {
                _expirationTime = value;
                // Rebuilds the offset from the plain time, so whichever setter ran last decides
                // both values. A time of unspecified kind is taken as UTC, as IsExpired takes it.
                _expirationDelay = _expirationTime.Kind == DateTimeKind.Unspecified ? new DateTimeOffset(_expirationTime, TimeSpan.Zero) : new DateTimeOffset(_expirationTime);
            }
        }

        /// <summary>
        /// Read from the offset field, so it keeps the sub-second part that ExpirationTime drops.
        /// </summary>
        public DateTime ExpirationLocalTime => ExpirationTimeOffset.LocalDateTime;

        /// <summary>
        /// Negative once expired; an expiry five minutes before now gives about minus five minutes.
        /// </summary>
        public TimeSpan TimeLeftBeforeExpiration => ExpirationTime - DateTime.UtcNow;
        public string RefreshToken { get; set; }
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TokenEndpoint { get; set; }
        [JsonIgnore]
        public ITokenManager TokenManager { get; set; }
        [JsonIgnore]
        public bool ForceRefresh { get; set; }
        /// <summary>
        /// DateTime comparison ignores Kind, so ExpirationTime is compared as if it were UTC. An
        /// expiry exactly equal to now does not count as expired.
        /// </summary>
        public bool IsExpired() => DateTime.UtcNow > ExpirationTime;

        /// <summary>
        /// Maps each provider to a claim reader, which returns an empty string when none of its
        /// claims is present. Azure tries upn and then unique_name, Google reads only email, and
        /// None tries email, then upn, then unique_name. Unknown shares the None entry.
        /// </summary>
        private static Dictionary<OAuth2ProviderType, Func<JObject, string>> _mapOauth2ProviderTypeToGetUserEmail =
            new Dictionary<OAuth2ProviderType, Func<JObject, string>>
            {
                { OAuth2ProviderType.Azure, jObject => {
                        string userEmail = string.Empty;
                        if (jObject.TryGetValue("upn", out var jToken) || jObject.TryGetValue("unique_name", out jToken))
                        {
                            userEmail = jToken.Value<string>();
                        }
                        return userEmail;
                      } 
                   },
                { OAuth2ProviderType.Google, jObject => {
                        string userEmail = string.Empty;
                        if (jObject.TryGetValue("email", out var jToken) )
                        {
                            userEmail = jToken.Value<string>();
                        }
                        return userEmail;
                      } 
                   },
                { OAuth2ProviderType.None, jObject => {
                        string userEmail = string.Empty;
                        if (jObject.TryGetValue("email", out var jToken) || jObject.TryGetValue("upn", out jToken) || jObject.TryGetValue("unique_name", out jToken))
                        {
                            userEmail = jToken.Value<string>();
                        }
                        return userEmail;
                      }
                   },
            };
        /// <summary>
        /// Scopes is space-separated, and runs of spaces yield no empty entries, so "a  b" gives
        /// two scopes. Null or empty gives an empty array.
        /// </summary>
        public string[] GetScopes() => string.IsNullOrEmpty(Scopes) ? new string[0] : Scopes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        public void TraceScopes()
        {
            // Writes a header, then one debug line per scope; with no scopes only the header is
            // written.
            Kernel.OutputDebugString("got the following scopes (permissions)");
            foreach (var scope in GetScopes())
            {
                Kernel.OutputDebugString(scope);
            }
        }

        public string GetUserFromToken(bool throwOnError = true, bool tryUniqueNameIfUPNNotPresent = true)
        {

            string userEmail = string.Empty;

            try
            {
                // User claims come from the OpenID token for Google and from the access token for
                // every other provider; the payload text is then parsed into a JObject.
                var payloadObj = JObject.Parse(JWT.Payload((OAuth2ProviderType.Google == OAuth2ProviderType) ? OpenIdToken : AccessToken, true));

                // A provider value with no entry of its own uses the None reader.
                if (!_mapOauth2ProviderTypeToGetUserEmail.TryGetValue(OAuth2ProviderType, out var func))
                {
                    func = _mapOauth2ProviderTypeToGetUserEmail[OAuth2ProviderType.None];
                }

                userEmail = func(payloadObj);
            }
            catch (Exception)
            {
                // Any failure, such as a token or payload that does not parse, is rethrown only
                // when throwOnError is set; otherwise the empty string is returned.
                if (throwOnError)
                {
                    throw;
                }
            }
            return userEmail;
        }

        public void TraceUser()
        {
            // throwOnError is false here, so a bad token is logged as "<unknown>" instead of
            // throwing.
            var user = GetUserFromToken(false, true);
            if (string.IsNullOrWhiteSpace(user))
            {
                user = "<unknown>";
            }
            Kernel.OutputDebugString($"user from access token: {user}");

        }

        /// <summary>
        /// Copies the expiry through ExpirationTimeOffset, so the clone's ExpirationTime is rebuilt
        /// in whole UTC seconds. ForceRefresh is not copied and starts false, and TokenManager is
        /// the same object, not a copy.
        /// </summary>
        public object Clone() => new TokenData
        {
            TokenManager = TokenManager,
            OAuth2ProviderType = OAuth2ProviderType,
            AccessToken = AccessToken,
            OpenIdToken = OpenIdToken,
            Scopes = Scopes,
            ExpirationTimeOffset = ExpirationTimeOffset,
            RefreshToken = RefreshToken,
            TenantId = TenantId,
            ClientId = ClientId,
            ClientSecret = ClientSecret,
            TokenEndpoint = TokenEndpoint,
        };
        public string ToJson(bool indented = false) => JsonUtilities.ToJson<TokenData>(this, indented);

        public void SaveTokenData(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5, bool throwOnError = true)
        {
            // The JSON is encrypted once, before the loop, so only the file write is retried.
            var tokenDataJson = ToJson();
            // LoadTokenData must be given the same scope and the same additionalEntropy to decrypt
            // what is written here.
            IEncryptDecryptPassword2 encryptDecryptPassword = new EncryptDecryptPassword(encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
            var encrypted = encryptDecryptPassword.EncryptToBase64(tokenDataJson, additionalEntropy, encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
            var tries = maxTries;
            // Makes up to maxTries writes and pauses one second after each failed one but the
            // last, so 5 means at most 5 writes and 4 pauses. A maxTries of zero or less writes
            // nothing. Only IOException is retried; any other exception propagates at once.
            while (tries > 0)
            {
                tries--;
                try
                {
                    using (var sw = new StreamWriter(filePath))
                    {
                        sw.WriteLine(encrypted);
                    }
                    tries = 0;
                }
                catch (IOException)
                {
                    if (tries == 0)
                    {
                        // After the last failed attempt the error is rethrown only if throwOnError
                        // is set; otherwise the method returns with the file unwritten.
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
        }

        /// <summary>
        /// Returns null when the file is missing or could not be read and throwOnError is false;
        /// note that throwOnError defaults to false here.
        /// </summary>
        public static TokenData LoadTokenData(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5, bool throwOnError = false)
        {
            var tries = maxTries;
            string encryptedLines = null;
            while (tries > 0)
            {
                tries--;
                try
                {
                    encryptedLines = File.ReadAllText(filePath);
                    tries = 0;
                }
                catch (FileNotFoundException)
                {
                    // A missing file ends the loop at once with no retry. This catch must come
                    // before the IOException one because FileNotFoundException derives from
                    // IOException.
                    tries = 0;
                    if (throwOnError)
                    {
                        throw;
                    }
                }
                catch (IOException)
                {
                    // Other IO errors, such as a locked file, are retried the same way as in the
                    // save loop.
                    if (tries == 0)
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

            TokenData result = null;

            // Null means no text was read, so the result stays null. Decryption and JSON errors
            // are not caught here.
            if (encryptedLines != null)
            {
                IEncryptDecryptPassword2 encryptDecryptPassword = new EncryptDecryptPassword();
                var jsonToken = encryptDecryptPassword.DecryptFromBase64(encryptedLines, additionalEntropy, encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

                // TokenManager is not restored here, so it must be set before Refresh is called.
                result = jsonToken.FromJson<TokenData>();
            }
            return result;
        }

        /// <summary>
        /// ExpirationTimeOffset is assigned after ExpirationTime, so the offset wins and
        /// ExpirationTime ends up as its whole-second UTC copy. ForceRefresh is not copied.
        /// </summary>
        public static TokenData FromITokenData(ITokenData tokenData) => new TokenData
        {
            TokenManager = tokenData.TokenManager,
            AccessToken = tokenData.AccessToken,
            ClientId = tokenData.ClientId,
            ClientSecret = tokenData.ClientSecret,
            ExpirationTime = tokenData.ExpirationTime,
            ExpirationTimeOffset = tokenData.ExpirationTimeOffset,
            OAuth2ProviderType = tokenData.OAuth2ProviderType,
            OpenIdToken = tokenData.OpenIdToken,
            RefreshToken = tokenData.RefreshToken,
            Scopes = tokenData.Scopes,
            TenantId = tokenData.TenantId,
            TokenEndpoint = tokenData.TokenEndpoint
        };

        /// <summary>
        /// Hands this instance to TokenManager.GetNewAccessTokenFromRefreshToken and returns its
        /// result; a null TokenManager throws NullReferenceException.
        /// </summary>
        public ITokenDataCOM Refresh(ITokenDataCOM tokenData)
        {
            ITokenData tokenToUpdate = this;
            return TokenManager.GetNewAccessTokenFromRefreshToken(tokenToUpdate);
        }

    }
}
