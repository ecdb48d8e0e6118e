/*
 * Holds one OAuth2 token set with its provider, client settings and expiry, and persists it as
 * encrypted base64 text in a file. Expiry lives in a DateTimeOffset field and a DateTime field,
 * and each property setter rewrites both. The user name comes from the JWT payload of the access
 * token, or of the OpenID token for Google, read through a per-provider claim lookup.
 * SaveTokenData and LoadTokenData work as a pair: data written with one entropy and protection
 * scope must be read back with the same ones. Refresh hands the instance to its TokenManager,
 * which must be set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

using ZalviRo.Core.Objects;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Newtonsoft.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ZalviRo.Security.Cryptography;

using static ZalviRo.Core.Win32.Kernel;

namespace ZalviRo.OAuth2.Client.Common
{
    public class TokenData : ITokenData
    {
        public TokenData()
        {
        }

        /// <summary>
        /// Sets only the provider; every other property keeps its default until assigned.
        /// </summary>
        public TokenData(OAuth2ProviderType oAuth2ProviderType) => OAuth2ProviderType = oAuth2ProviderType;

        /// <summary>
        /// Claim readers keyed by provider: Azure tries upn then unique_name, Google tries email,
        /// and None tries email, upn and unique_name in that order. Because None equals Unknown
        /// (0), the three keys cover every named provider. Each reader returns an empty string when
        /// none of its claims is present.
        /// </summary>
        private static Dictionary<OAuth2ProviderType, Func<JObject, string>> _mapOauth2ProviderTypeToGetUserEmail =
            new Dictionary<OAuth2ProviderType, Func<JObject, string>>()
            {
                {
                    OAuth2ProviderType.Azure,
                    (JObject jObject) =>
                    {
                        var userName = string.Empty;
                        // The || short-circuits, so unique_name is read only when upn is absent,
                        // and jToken then holds whichever claim was found.
                        if (jObject.TryGetValue("upn", out var jToken) || jObject.TryGetValue("unique_name", out jToken))
                        {
                            userName = jToken.Value<string>();
                        }

                        return userName;
                    }
                },
                {
                    OAuth2ProviderType.Google,
                    (JObject jObject) =>
                    {
                        var userName = string.Empty;
                        if (jObject.TryGetValue("email", out var jToken))
                        {
                            userName = jToken.Value<string>();
                        }

                        return userName;
                    }
                },
                {
                    OAuth2ProviderType.None, (JObject jObject) =>
                    {
                        var userName = string.Empty;
                        // Example: a payload carrying both email and upn yields the email.
                        if (jObject.TryGetValue("email", out var jToken) ||
                            jObject.TryGetValue("upn", out jToken) ||
                            jObject.TryGetValue("unique_name", out jToken))
                        {
                            userName = jToken.Value<string>();
                        }

                        return userName;
                    }
                }
            };


        #region ITokenData Members

        public OAuth2ProviderType OAuth2ProviderType { get; set; }

        public string AccessToken { get; set; }

        public string OpenIdToken { get; set; }

        public string Scopes { get; set; }

        /// <summary>
        /// Backing pair for the expiry; both fields are written only by the two expiry setters, and
        /// each setter sets both.
        /// </summary>
        private DateTimeOffset _expirationDelay;
        private DateTime _expirationTime;

        public DateTimeOffset ExpirationTimeOffset
        {
            get { return _expirationDelay; }

            set
            {
                _expirationDelay = value;
                // Copies the offset's clock fields with no conversion to UTC and no fraction of a
                // second, giving a DateTime of Kind Unspecified. Example: an offset reading
                // 10:15:30.750 at +02:00 stores 10:15:30 in _expirationTime, while
                // _expirationDelay keeps the exact instant.
                _expirationTime = new DateTime(_expirationDelay.Year, _expirationDelay.Month, _expirationDelay.Day,
                    _expirationDelay.Hour, _expirationDelay.Minute, _expirationDelay.Second);
            }
        }


        public DateTime ExpirationTime
        {
            get { return _expirationTime; }

            set
            {
                _expirationTime = value;
                // A DateTime with Kind Local is taken as local time here; Unspecified is taken as
                // UTC, as TimeLeftBeforeExpiration takes it, so IsExpired agrees with it.
                _expirationDelay = _expirationTime.Kind == DateTimeKind.Unspecified ? new DateTimeOffset(_expirationTime, TimeSpan.Zero) : new DateTimeOffset(_expirationTime);
            }
        }

        /// <summary>
        /// Converts the offset's instant to the machine's local time zone.
        /// </summary>
        public DateTime ExpirationLocalTime => ExpirationTimeOffset.LocalDateTime;

        /// <summary>
        /// DateTime subtraction ignores Kind, so the stored value is compared with the UTC clock as
        /// written; a negative result means the expiry has passed.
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
        /// Compares instants, so the offset's time zone does not affect the result; at exactly the
        /// expiry instant the token still counts as not expired.
        /// </summary>
        public bool IsExpired() =>
            DateTimeOffset.UtcNow > ExpirationTimeOffset;

        /// <summary>
        /// Scopes is space-separated, and runs of spaces give no empty entries. Example: "openid
        /// email" yields ["openid", "email"]; null or empty yields an empty array.
        /// </summary>
        public string[] GetScopes() =>
            string.IsNullOrEmpty(Scopes)
                ? new string[0]
                : Scopes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        public void TraceScopes()
        {
            // Writes a header line, then one debug line per scope from GetScopes; with no scopes
            // only the header appears.
            OutputDebugString("got the following scopes (permissions)");

            foreach (var scope in GetScopes())
            {
                OutputDebugString($"{scope}");
            }
        }

        public string GetUserFromToken(bool throwOnError = true, bool tryUniqueNameIfUPNNotPresent = true)
        {
            var user = string.Empty;

            try
            {
                var token = AccessToken;

                // Google user claims are read from the OpenID token; every other provider uses the
                // access token.
                if (OAuth2ProviderType.Google == OAuth2ProviderType)
                {
                    token = OpenIdToken;
                }

                // Decodes the payload segment of the JWT into JSON text; a malformed token throws
                // here and is handled by the catch below.
                var payload = Jose.JWT.Payload(token, true);
                var jToken = JObject.Parse(payload);

                // A provider value with no map entry falls back to the None reader, which tries
                // all three claims.
                if (!_mapOauth2ProviderTypeToGetUserEmail.TryGetValue(OAuth2ProviderType, out var getUserFromToken))
                {
                    getUserFromToken = _mapOauth2ProviderTypeToGetUserEmail[OAuth2ProviderType.None];
                }

                user = getUserFromToken(jToken);
            }
            catch (Exception)
            {
                // With throwOnError false, any failure from decoding to claim lookup yields an
                // empty string instead of an exception.
                if (throwOnError)
                {
                    throw;
                }
            }

            return user;
        }

        public void TraceUser()
        {
            var user = GetUserFromToken(throwOnError: false);

            // A blank or whitespace result is shown as <unknown>, so the trace line always names
            // something.
            if (string.IsNullOrWhiteSpace(user))
            {
                user = "<unknown>";
            }

            OutputDebugString($"user from access token: {user}");
        }

        /// <summary>
        /// Copies the expiry through ExpirationTimeOffset, whose setter rebuilds the DateTime field
        /// too. TokenManager is shared by reference, and ForceRefresh is not copied, so the clone
        /// starts with it false.
        /// </summary>
        public object Clone()
        {
            return new TokenData()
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
                TokenEndpoint = TokenEndpoint
            };
        }

        public string ToJson(bool indented = false)
        {
            return ZalviRo.Newtonsoft.Json.JsonUtilities.ToJson(this, indented);
        }

        public void SaveTokenData(string filePath,
            byte[] additionalEntropy,
            bool encryptForLocalMachine = false,
            int maxTries = 5,
            bool throwOnError = true)
        {
            // Serialized without indentation, then encrypted with the chosen protection scope and
            // additionalEntropy; LoadTokenData needs the same two values.
            var json = ToJson();

            var tokenDataBase64 = ((IEncryptDecryptPassword2)new EncryptDecryptPassword(
                encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser))
                                  .EncryptToBase64(json, additionalEntropy,
                                      encryptForLocalMachine
                                          ? DataProtectionScope.LocalMachine
                                          : DataProtectionScope.CurrentUser);

            // Makes up to maxTries write attempts, sleeping one second after each IOException
            // except the last. Example: maxTries 3 allows three attempts and two sleeps; zero or
            // less writes nothing.
            var tries = maxTries;
            while (tries > 0)
            {
                tries--;

                try
                {
                    // A StreamWriter built from a path alone replaces any existing content of the
                    // file.
                    using (var sw = new StreamWriter(filePath))
                    {
                        sw.WriteLine(tokenDataBase64);
                    }

                    // Setting tries to 0 ends the loop after a successful write.
                    tries = 0;
                }
                catch (IOException)
                {
                    // On the last failed attempt the exception is rethrown only when throwOnError
                    // is true; otherwise the method returns silently.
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
        }

        public static TokenData LoadTokenData(string filePath,
            byte[] additionalEntropy,
            bool encryptForLocalMachine = false,
            int maxTries = 5,
            bool throwOnError = false)
        {
            // Uses the same retry scheme as SaveTokenData, but throwOnError defaults to false and
            // a missing file stops the retries at once.
            var tries = maxTries;
            string tokenDataBase64 = null;
            while (tries > 0)
            {
                tries--;

                try
                {
                    tokenDataBase64 = File.ReadAllText(filePath);
                    tries = 0;
                }
                catch (FileNotFoundException)
                {
                    // FileNotFoundException derives from IOException, so this clause must stay
                    // above the general one; a missing file is not retried.
                    tries = 0;
                    if (throwOnError)
                    {
                        throw;
                    }
                }
                catch (IOException)
                {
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

            TokenData tokenData = null;
            // Null here means the file was missing or every read failed without throwing, and the
            // method then returns null.
            if (tokenDataBase64 != null)
            {
                // Decryption and JSON parsing sit outside the try, so their exceptions reach the
                // caller whatever throwOnError says. The scope and entropy must match those used
                // when the file was saved.
                var tokenDataJson = ((IEncryptDecryptPassword2)new EncryptDecryptPassword()).DecryptFromBase64(tokenDataBase64, additionalEntropy,
                    encryptForLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

                tokenData = ((object)tokenDataJson).ToNonSecureString().FromJson<TokenData>();
            }

            return tokenData;
        }

        public static TokenData FromITokenData(ITokenData tokenData)
        {
            // ExpirationTime is assigned before ExpirationTimeOffset, and the later setter
            // overwrites both expiry fields, so the copy's expiry follows the source's offset.
            // ForceRefresh is not copied.
            return new TokenData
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
        }

        public ITokenDataCOM Refresh(ITokenDataCOM tokenData)
        {
            var self = (ITokenData)this;
            // Delegates to TokenManager with this instance; TokenManager must be set beforehand,
            // or this line throws NullReferenceException.
            return TokenManager.GetNewAccessTokenFromRefreshToken(self);
        }

        #endregion
    }
}
