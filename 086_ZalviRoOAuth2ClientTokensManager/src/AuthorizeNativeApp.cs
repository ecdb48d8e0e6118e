/*
 * Exposes a COM-visible entry point that runs the authorize-or-refresh token flow synchronously
 * for a chosen OAuth2 provider. GetTokenManager builds a new provider-specific token manager on
 * every call, so calls share no state beyond the static facility-to-scopes table. LoadConfig reads
 * a JSON config file that is decrypted with the Windows data protection API, decrypted with AES
 * under a password, or read as plain text, matching the three branches of
 * AuthorizeNativeAppConfig.SaveConfig. GetScopes merges the scopes of several facility flags into
 * one space-separated string with no duplicate words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using ZalviRo.Core;
using ZalviRo.Core.Enums;
using ZalviRo.Newtonsoft.Json;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.Security.Cryptography;
using Newtonsoft.Json;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    [ComVisible(true)]
    [Guid("2005256B-128F-4CBB-B8CB-43B0327809FF")]
    public class AuthorizeNativeApp : IAuthorizeNativeApp, IAuthorizeNativeAppCOM
    {
        #region Private Properties

        /// <summary>
        /// Maps a single facility flag to a function that reads that facility's scope string from a
        /// token manager; GetScopes throws FacilityNotFound for any selected non-None flag that has
        /// no entry here.
        /// </summary>
        private static Dictionary<FacilityType, Func<TokenManager, FacilityType, string>> _mapFacilityToScopes
            = new Dictionary<FacilityType, Func<TokenManager, FacilityType, string>>
            {
                { FacilityType.Mail, (TokenManager tokenManager, FacilityType facilityType) => tokenManager.GetMailScopes() },
                { FacilityType.Drive, (TokenManager tokenManager, FacilityType facilityType) => tokenManager.GetDriveScopes() },
            };

        #endregion

        #region Public Methods

        public AuthorizeNativeApp()
        {
        }

        public ITokenData AuthorizeOrRefreshTokenIfNeededNativeApp(IAuthorizeNativeAppConfig config)
        {
            // This sets the protocol for the whole process through ServicePointManager, so it
            // affects every later connection the process makes, not only this flow.
            ServicePointManager.SecurityProtocol = config.SecurityProtocol;
            var tokenManager = GetTokenManager(config.OAuth2ProviderType);
            // The caller's token is seeded into the fresh manager only when both it and its map
            // key are given; if either is null, the flow starts from whatever the new manager
            // already holds.
            if ((config.KnownTokenData != null) && (config.TokenDataKeyInTokenDataMap != null))
            {
                tokenManager.TokenDataMap[config.TokenDataKeyInTokenDataMap] = ZalviRo.OAuth2.Client.Common.TokenData.FromITokenData(config.KnownTokenData);
            }

            // Blocks the calling thread, which may be a COM client, until the asynchronous flow
            // finishes, then returns the flow's token data.
            return ZalviRo.Core.Threading.Tasks.TasksUtilities.RunTaskFromSynchronousMethod
                (
                    () => TokenManager.AuthorizeOrRefreshTokenIfNeededNativeApp(tokenManager, config)
                );
        }

        public string GetMailScopes(OAuth2ProviderType oauth2ProviderType)
        {
            return GetTokenManager(oauth2ProviderType).GetMailScopes();
        }

        public string GetMailServer(OAuth2ProviderType oauth2ProviderType)
        {
            return GetTokenManager(oauth2ProviderType).GetMailServer();
        }

        /// <summary>
        /// This is the COM-facing variant of LoadConfig; it returns object so COM clients receive
        /// the config without needing the interface type.
        /// </summary>
        public object LoadConfigCOM(string filePath, bool useProtectedData = true, bool localMachine = true, string password = null)
        {
            return LoadConfig(filePath, useProtectedData, localMachine, password);
        }

        public IAuthorizeNativeAppConfig LoadConfig(string filePath, bool useProtectedData = true, bool localMachine = true, string password = null)
        {
            string json;
            using (var reader = new System.IO.StreamReader(filePath))
            {
                json = reader.ReadToEnd();
            }
            string jsonNonSecure;
            // Protected data takes precedence, and the password is used only when protected data
            // is off. The options must match the ones SaveConfig used for the same file, or
            // decryption or JSON parsing fails.
            if (useProtectedData)
            {
                // localMachine selects the LocalMachine scope, which any account on the machine
                // can decrypt, instead of the CurrentUser scope.
                IEncryptDecryptPassword encryptDecryptPassword = new EncryptDecryptPassword(localMachine ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
                jsonNonSecure = encryptDecryptPassword.Decrypt(json).ToNonSecureString();
            }
            else if (password != null)
            {
                var aesProvider = new AESProvider();
                // The password and this fixed salt must be identical to those used in SaveConfig
                // so that the same AES key is derived.
                aesProvider.Initialize(password, "un peu de sel");

                jsonNonSecure = aesProvider.Decrypt(json);
            }
            else
            {
                jsonNonSecure = json;
            }

            // KnownTokenData and Hwnd are marked JsonIgnore, so they come back at their defaults
            // and must be set by the caller.
            return jsonNonSecure.FromJson<AuthorizeNativeAppConfig>();
        }

        public ITokenData LoadTokenData(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5, bool throwOnError = false)
        {
            return ZalviRo.OAuth2.Client.Common.TokenData.LoadTokenData
                (
                    filePath,
                    additionalEntropy, 
                    encryptForLocalMachine,
                    maxTries,
                    throwOnError
                );
        }

        #endregion

        #region Private Methods

        public string GetScopes(OAuth2ProviderType oauth2ProviderType, FacilityType facilityType)
        {
            var tokenManager = GetTokenManager(oauth2ProviderType);
            var allScopes = new List<string>();
            // Every enum value is tested, so a combined value whose bits all fall inside
            // facilityType is also selected and must have its own entry in the map.
            foreach (int value_ in EnumUtilities.GetEnumValues<FacilityType>())
            {
                var facility = (FacilityType)value_;
                if (facility != FacilityType.None)
                {
                    // A flag is selected only when all of its bits are set in facilityType; for
                    // example, Mail is selected by Mail | Drive but not by Drive.
                    if ((facility & facilityType) == facility)
                    {
                        Func<TokenManager, FacilityType, string> getScopes;
                        if (!_mapFacilityToScopes.TryGetValue(facility, out getScopes))
                        {
                            throw new CnDOAuth2ClientException(CnDOAuth2ClientExceptionType.FacilityNotFound,  "FacilityType = " + facility);
                        }
                        allScopes.Add(getScopes(tokenManager, facility));
                    }
                }
            }

            var allWords = new List<string>();
            foreach (var scopes in allScopes)
            {
                // Each scope string is split on spaces so that duplicates are removed per word,
                // not per whole string.
                var words = scopes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                allWords.AddRange(words);
            }
            var distinctScopes = allWords.Distinct().ToList();
            return string.Join(" ", distinctScopes);
        }

        /// <summary>
        /// Returns a new, unshared manager; any provider other than Azure or Google throws
        /// NotSupportedException.
        /// </summary>
        private static TokenManager GetTokenManager(Common.OAuth2ProviderType oauth2ProviderType)
        {
            TokenManager tokenManager;
            switch (oauth2ProviderType)
            {
                case OAuth2ProviderType.Azure:
                    tokenManager = new AzureTokenManager();
                    break;
                case OAuth2ProviderType.Google:
                    tokenManager = new GoogleTokenManager();
                    break;
                default:
                    throw new NotSupportedException("Unsupported OAuth2 provider");
            }

            return tokenManager;
        }

        #endregion
    }
}
